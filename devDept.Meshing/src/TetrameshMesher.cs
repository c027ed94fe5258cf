/*
 * Generates, regularizes or convex-hulls a tetrahedral mesh held in a Tetramesh.data_type record,
 * working on top of the MeshRefiner base state (Points, Connectivity, Neighbors, Metrics, marks).
 * RunMesh and RunWithProgress adjust a copy of Settings, set per-stage progress weights, create
 * the Status logger, and dispatch on basic_mode to MeshFull, Regularize or ConvexHull. Each mode
 * moves through staged phases (init, front, enforcing, refine, regularization, final), reporting
 * progress and errors through Status. At the end, errors, warnings, quality, timings and
 * unenforced-entity lists are written back into the data record. Status exists only for the length
 * of one run, so the helper methods need to be called inside a RunMesh or RunWithProgress call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using devDept.Meshing;

internal sealed class TetrameshMesher : MeshRefiner
{
    /// <summary>
    /// Stage indices 0 to 5, used for progress weights and ResetClockTo positions; FINAL is the
    /// last slot, so the weight array has FINAL + 1 entries.
    /// </summary>
    public enum MeshStage
    {
        INIT,
        FRONT,
        ENFORC,
        REFINE,
        REGUL,
        FINAL
    }


    // DATA
    public bool RefineAllowed;
    /// <summary>
    /// When true, ResetAndExpand in MeshFull receives the input node count, so the input nodes keep
    /// their original indices in the output; when false it receives UInt32.MaxValue. RefineAllowed,
    /// just above, is combined with refine_flag to decide whether the input nodes are reordered
    /// before meshing.
    /// </summary>
    public bool KeepNumbering;
    /// <summary>
    /// When IsActive() is true, MeshFull builds a background mesh, runs an extra level-6 polish
    /// after the front stage, and may recompute minimum quality after constraint recovery.
    /// </summary>
    public readonly ConvexHullTool.ConvexHullOptions MeshSource = new ConvexHullTool.ConvexHullOptions();
    /// <summary>
    /// Working settings for a run; RunMesh and RunWithProgress capture the value at entry, clamp or
    /// clear some fields, and assign the captured value back at the end.
    /// </summary>
    public Tetramesh.settings_type Settings = new Tetramesh.settings_type();
    /// <summary>
    /// Created at the start of each RunMesh or RunWithProgress call and set back to null at the
    /// end; every error, warning, abort check and progress call in this class goes through it.
    /// </summary>
    protected Logger Status;


    // CONSTRUCTOR
    public TetrameshMesher(SegmentMath segments, MeshConfig config, QualityEvaluator evaluator, ElementSet elements, MeshRefiner2 refiner, RefinementOptions options, ConvexHullTool.ConvexHullOptions source)
        : base(segments, config, evaluator, elements, refiner, options, source)
    {
        // The source options handed to the base constructor are also stored here, replacing the
        // default instance created by the field initializer.
        MeshSource = source;
        RefineAllowed = true;
        KeepNumbering = true;
    }


    /// <summary>
    /// Leaves MeshSource as the default instance created by the field initializer.
    /// </summary>
    public TetrameshMesher()
    {
        RefineAllowed = true;
        KeepNumbering = true;
    }


    // ***** private interface *****

    bool HasFailed()
    { return Status.HasError(); }

    /// <summary>
    /// Together with HasFailed above, these wrappers dereference Status, so they only work while a
    /// run has a live logger.
    /// </summary>
    bool IsAborted()
    { return Status.CheckAbort(); }



    /// <summary>
    /// Forwards the stage index and the already-looked-up label text to the logger's output.
    /// </summary>
    void WriteStage(uint stage, string label)
    { Status.WriteOutput(stage, label); }



    // ***** public interface *****

    // ALL-IN-ONE MESH GENERATOR
    public void RunMesh(Tetramesh.data_type data, MeshRefiner2 refiner, Tetramesh.UpdateProgressDelegate progress, string[] stepLabels, StringBuilder log)
    {
        // The captured settings are assigned back to the field after the run, so the clamping done
        // below only affects this run.
        Tetramesh.settings_type saved = this.Settings;
        // Output fields of the record are reset before meshing, so results from a previous run do
        // not carry over.
        data.ResetToDefaults();


        // change some settings
        Reset();
        // Shape quality weight is clamped into [0, 1]; for example -0.2 becomes 0.0 and 1.5
        // becomes 1.0.
        if (Settings.shape_quality_weight < 0.0) Settings.shape_quality_weight = 0.0;
        if (Settings.shape_quality_weight > 1.0) Settings.shape_quality_weight = 1.0;
        // A default background mesh request or a non-empty user background mesh both zero the
        // target metric, so size is taken from the background mesh rather than a uniform target.
        if (Settings.use_default_background_mesh_flag) Settings.target_metric = 0.0;
        if (!data.background_mesh.empty()) Settings.target_metric = 0.0;
        // In mesh mode, node insertion during optimization is switched off when refinement is off.
        if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.MESH_MODE)
        { if (!Settings.refine_flag) Settings.node_inserting_flag = false; }
        // The quality histogram is not computed for convex hulls.
        if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.CONVEX_HULL_MODE)
            Settings.compute_Qh_flag = false;


        // create iterator
        ProgressTracker tracker = new ProgressTracker(/* INIT */1u, Settings.progress_start, Settings.progress_range);
        // Stage weights depend on basic_mode, so they are set after the mode-dependent adjustments
        // above.
        SetProgressWeights(tracker);


        // logger for error shipment
        Status = new Logger(Settings, tracker, data.error_code, data.warning_code, data.msg1, data.msg2, progress);


        // Modes other than the three listed fall through with no work, and the unchanged logger
        // states are still shipped back below.
        switch (Settings.basic_mode)
        {
            case Tetramesh.settings_type.basic_mode_type.MESH_MODE:
                MeshFull(data, refiner, progress, stepLabels, log);
                break;

            case Tetramesh.settings_type.basic_mode_type.REGULARIZE_MODE:
                Regularize(data);
                break;

            case Tetramesh.settings_type.basic_mode_type.CONVEX_HULL_MODE:
                ConvexHull(data);
                break;
        }


        // error shipment
        data.error_code = Status.GetErrorState();
        // Error and warning states are copied back only after the mode method returns, so every
        // error set during the run reaches the caller.
        data.warning_code = Status.GetWarningState();
        data.msg1 = Status.ErrorMessage;
        data.msg2 = Status.WarningMessage;


        // leave logger
        this.Settings = saved;
        // The final clock reset runs before Status is discarded; after this, helper methods would
        // fail on the null logger.
        Status.ResetClock(/* final */true);
        Status = null;
    }


    /// <summary>
    /// Same setup as RunMesh but without resetting the data record to defaults and without writing
    /// the logger states back into it; only CONVEX_HULL_MODE does work here, while mesh and
    /// regularize modes return after setup.
    /// </summary>
    public void RunWithProgress(Tetramesh.data_type data, Tetramesh.UpdateProgressDelegate progress)
    {
        Tetramesh.settings_type saved = Settings;
        Reset();


        // change some settings
        if (Settings.shape_quality_weight < 0.01) Settings.shape_quality_weight = 0.01;
        // This variant clamps the weight into [0.01, 0.99] instead of [0, 1], so a value of 0
        // becomes 0.01.
        if (Settings.shape_quality_weight > 0.99) Settings.shape_quality_weight = 0.99;
        if (Settings.use_default_background_mesh_flag) Settings.target_metric = 0.0;
        if (!data.background_mesh.empty()) Settings.target_metric = 0.0;
        if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.MESH_MODE)
        { if (!Settings.refine_flag) Settings.node_inserting_flag = false; }
        if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.CONVEX_HULL_MODE)
            Settings.compute_Qh_flag = false;


        // create iterator
        ProgressTracker tracker = new ProgressTracker(/* INIT */1u, Settings.progress_start, Settings.progress_range);
        SetProgressWeights(tracker);


        // logger for error shipment
        Status = new Logger(Settings, tracker, data.error_code, data.warning_code, data.msg1, data.msg2, progress);


        // mode
        switch (Settings.basic_mode)
        {
            // Only the convex hull mode does any work in this entry point.
            case Tetramesh.settings_type.basic_mode_type.CONVEX_HULL_MODE:
                ConvexHull(data);
                break;

            case Tetramesh.settings_type.basic_mode_type.MESH_MODE:
                break;

            case Tetramesh.settings_type.basic_mode_type.REGULARIZE_MODE:
                break;
        }


        // leave
        Settings = saved;
        Status.ResetClock(/* final */true);
        Status = null;
    }


    /// <summary>
    /// Full mesh mode: inserts boundary nodes, builds an initial front mesh, enforces boundary
    /// faces and edges, recovers sizes, then refines and optimizes. The steps share node counts,
    /// the Steiner node list and the reordering maps, so their order matters: the maps built at
    /// init are used again at the end to undo the renumbering.
    /// </summary>
    public void MeshFull(Tetramesh.data_type data, MeshRefiner2 refiner, Tetramesh.UpdateProgressDelegate progress, string[] stepLabels, StringBuilder log)
    {
        dense1D_uint steinerNodes = new dense1D_uint();

        Stopwatch timer = new Stopwatch();

        UInt32 nodeCount = data.pos.cols();
        dense1D_uint nodeMap = new dense1D_uint(), elementMap = new dense1D_uint();
        // Self-feeding is on only when refinement is both allowed by this object and requested in
        // Settings; it selects the reordered-input path at init and the matching restore at the
        // end.
        Boolean selfFeeding = RefineAllowed && Settings.refine_flag;
        Boolean reenforced = false, hasBackground = false;


        // ======================================== INIT


        if (data.connectB.empty()) return;


        // MeshFull has already returned before this point when there are no boundary faces, so
        // nothing is shipped for that case except the unchanged logger state.
        WriteStage(/* INIT */0u, ResourceStrings.Lookup(1472299518));



        // non-critical info shipment
        if (log != null) log.AppendLine(ResourceStrings.Lookup(1472299527));
        if (stepLabels != null) Status.SetStepLabel(stepLabels[0]);


        timer.Start();


        // A size map is needed for refinement, optimization, an active mesh source or histogram
        // computation; without it no background mesh is built and the recovery stage is skipped.
        Boolean needsBackground = (Settings.refine_flag || (Settings.optim_level > 0u) || MeshSource.IsActive() || Settings.compute_Qh_flag);
        if (selfFeeding)
        {
            // When the input tetrahedra overlap with the background mesh storage, the input
            // tetrahedra are discarded.
            if (data.connectM.reserved_overlaps(data.background_mesh))
                data.connectM.clear_hard();

            // The neighborhood pass fills nodeMap with a node order and elementMap with the
            // matching ranks. Points are inserted in that order, the record's index arrays are
            // renumbered by rank and the sizes reordered, and the final UPDATE step applies the
            // two maps the other way round to give the caller's numbering back.
            BuildNeighborhood(data, nodeCount, nodeMap, elementMap);
            ValidateBuffer(data.pos, nodeMap);
            CollectAncestors(data, elementMap);
            ValidateSizes(data.metrics, nodeMap);
        }
        else
            ValidateMemory(data.pos);
        // Marks hard entities and checks the hard node count against nodes_limit; the true flag
        // selects the mesh-mode marking.
        ApplyConnectivity(data, true);


        // background mesh
        if (needsBackground)
        {
            // The background mesh size map is built from the inserted points, and
            // HasBackgroundMesh reports whether a user background mesh could be sliced into the
            // current state.
            BuildBackgroundMesh(data);
            hasBackground = HasBackgroundMesh(data.background_mesh);
        }


        // progress shipment
        Status.ResetClockTo(/* INIT */0, true);



        // ======================================== FRONT


        if (!IsAborted())
        {
            WriteStage(/* FRONT */0u, ResourceStrings.Lookup(1472299565));



            // non-critical info shipment
            if (log != null) log.AppendLine(ResourceStrings.Lookup(1472299582));
            if (stepLabels != null) Status.SetStepLabel(stepLabels[1]);


            Options.SetCheckEnabled(false);
            // Builds the initial mesh over the data bounding box with check mode off; the
            // constants 3.0 and 0.01 differ from the 10.0 and 0.0 that ConvexHull passes.
            SeedAndRefine(data.min_box, data.max_box, 3.0, 0.01, Status.ForkWithIteration(1));


            // With an active mesh source, checks are switched back on and all elements get color 0
            // for a level-6 polish, then receive the unassigned color so enforcing can recolor
            // them.
            if (MeshSource.IsActive())
            {
                Options.SetCheckEnabled(true);
                SetAllColors(0);
                PolishMesh(6u);
                SetAllColors(MeshEditor.GetUnassignedColor());
            }
        }
        // Progress clocks are advanced to each stage's end even when the stage was skipped, so the
        // tracker stays in step.
        Status.ResetClockTo((Int32)MeshStage.FRONT, true);


        // Enforces boundary faces and edges; nodes the enforcer had to add are written into
        // steinerNodes.
        CollectConstraints(data, steinerNodes);


        Status.ResetClockTo((Int32)MeshStage.ENFORC, true);



        // ======================================== ENFORCING


        if (!IsAborted())
        {
            // Assigns subdomain components and the boundary orientation sign; data.volume is the
            // colored quality sum divided by 6, and later stages run only while it is positive.
            data.subdomains = AssignComponents(Settings.subdomains_forcing, ref data.boundary_sgn);
            data.volume = ComputeColoredQuality() / 6.0;
        }

        // Without strict constraints, a result with zero subdomains or leftover primary faces
        // triggers one boundary smoothing pass and a second component assignment; volume is
        // recomputed afterwards only in that case.
        if (!Settings.strict_constraints_flag)
            if (data.subdomains == 0u || InactiveMarks.GetPrimaryFaces().Count != 0)
            {
                reenforced = true;
                SmoothBoundary(data);
                data.subdomains = AssignComponents(Settings.subdomains_forcing, ref data.boundary_sgn);
            }

        // Ancestry must be rebuilt before classifying, because ClassifyBoundary reads node
        // ancestors to find unenforced nodes.
        RebuildVertexAncestry();
        ClassifyBoundary(data);

        if (reenforced)
            data.volume = ComputeColoredQuality() / 6.0;


        // Stores the best quality reachable with the given boundary triangles; OptimizeQuality
        // later compares the final quality against it.
        if (data.volume > 0.0)
            data.best_achievable_min_quality = MinQualityRatio((dense2D)Points, data.connectB);



        // ======================================== RECOVERING


        if (needsBackground & data.volume > 0.0)
        {
            // Captures the mesh source state once, before pruning and recovery can change it.
            Boolean sourceActive = MeshSource.IsActive();
            if (data.unenforced_boundary_IDs.size() + data.unenforced_edge_IDs.size() > 0u) PruneUnenforced(data);
            if (hasBackground) NotifyListener();
            UInt32 recovered = RecoverConstraints(progress);
            // Minimum quality is recomputed with an active mesh source when any entities stayed
            // unenforced, any nodes were recovered, or a background mesh is present.
            if (sourceActive & (data.unenforced_boundary_IDs.size() + data.unenforced_edge_IDs.size() + recovered != 0u || hasBackground))
                ComputeMinQuality(true);
        }
        // Steiner nodes are filtered to valid vertices before being removed from NodeSet, and
        // their remaining count is reported in data.Steiner_nodes.
        FilterValidVertices(steinerNodes);
        NodeSet.RemoveRange(steinerNodes.begin(), steinerNodes.end(), steinerNodes);
        data.Steiner_nodes = steinerNodes.size();

        // Assigns IDs to the repulsive points listed in the data record.
        AllocateIds(data.repulsive_points);

        // A level-1 polish runs when refinement or optimization follows.
        if (Settings.refine_flag || Settings.optim_level > 0u) PolishMesh(1u);
        // The default background mesh is prepared only when the caller gave none and asked for the
        // default.
        if (data.background_mesh.empty() && Settings.use_default_background_mesh_flag)
            Prepare();



        // ======================================== INTERMEDIATE SHIPMENT


        data.front_time = timer.Elapsed.TotalSeconds;
        // The front time covers init, front, enforcing and recovery together; the stopwatch is
        // restarted for the refine timing.
        timer.Restart();



        // ======================================== REFINING


        if (data.volume > 0.0 && Settings.refine_flag && !IsAborted())
        {
            // Refinement runs only with positive volume, refine_flag set and no abort.
            WriteStage(/* REFINE */0u, ResourceStrings.Lookup(1472299592));



            // non-critical info shipment
            if (log != null) log.AppendLine(ResourceStrings.Lookup(1472299604));
            if (stepLabels != null) Status.SetStepLabel(stepLabels[2]);


            // The extra node allowance passed on is the input node count minus the hard nodes.
            OptimizeMesh(nodeCount - ActiveMarks.GetHardCount());
            // Pass 1 when there are no constraint edges, pass 2 otherwise.
            CurrentPass = System.Convert.ToUInt32(data.connectE.empty() ? 1 : 2);
            // Steiner nodes are passed as frozen nodes for the refiner.
            RefineNodes(refiner, steinerNodes);
        }
        Status.ResetClockTo((Int32)MeshStage.REFINE, true);
        data.refine_time = timer.Elapsed.TotalSeconds;
        timer.Restart();



        // ======================================== OPTIMIZATION


        if (data.volume > 0.0 && Settings.optim_level > 0u && !IsAborted())
        {
            WriteStage(/* REGUL */0u, ResourceStrings.Lookup(1472299617));



            // non-critical info shipment
            if (log != null) log.AppendLine(ResourceStrings.Lookup(1472299657));
            if (stepLabels != null) Status.SetStepLabel(stepLabels[3]);


            // Full optimization is used when the mesh is not the initial one;
            // best_achievable_min_quality decides whether an extra pass runs.
            OptimizeQuality(!IsInitialMesh(), data.best_achievable_min_quality);
        }
        Status.ResetClockTo((Int32)MeshStage.REGUL, true);
        data.optim_time = timer.Elapsed.TotalSeconds;


        // The final stage label is written only when no error has been recorded.
        if (!HasFailed())
        {
            // stage
            WriteStage(/* REGUL */0u, ResourceStrings.Lookup(1472299670));


            // non-critical info shipment
            if (log != null) log.AppendLine(ResourceStrings.Lookup(1472299708));
            if (stepLabels != null) Status.SetStepLabel(stepLabels[4]);
        }



        // ======================================== FINAL


        // compute min positive volume
        if (data.volume > 0.0)
        {
            // Qmin is checked against two thresholds: below 1e-12 raises a degenerate-element
            // error, below 0.01 a shape quality warning. Both can fire: Qmin 1e-13 gives both,
            // while Qmin 0.005 gives only the warning.
            data.Qmin = GetMinimumQuality();
            if (data.Qmin < 1.0e-12)
            {
                // The location text passed with the error is assembled from resource strings plus
                // the file name and position of the current stack frame.
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetError(Tetramesh.data_type.error_type.CM2_DEGENERATED_ELEMENT, ResourceStrings.Lookup(1472299747), filename_and_Line_number);
            }
            if (data.Qmin < 0.01)
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_SHAPE_QUALITY_WARNING, ResourceStrings.Lookup(1472299781), filename_and_Line_number);
            }
        }


        // On any recorded error, elements are cleared and Qmin set to 0, so a failed run exports
        // no elements.
        if (HasFailed()) { ClearElements(); data.Qmin = 0.0; }

        // When KeepNumbering is false the int -1 is converted to uint at run time, giving
        // UInt32.MaxValue.
        ResetAndExpand((uint)(KeepNumbering ? (Int32)nodeCount : (-1)), /* only computational */true, KeepNumbering);
        if (Settings.compute_Qh_flag && !IsAborted()) FillHistogram(data.histo_Qh);
        // RenumberNodes is applied unless default numbering is requested.
        if (!Settings.default_numbering_flag) RenumberNodes();


        // A false result from the export is reported as a memory error.
        if (!ExportWithStatistics(data, nodeCount))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }



        // ======================================== UPDATE


        FinalizeHardCounts(data);
        // Undoes the init reordering: sizes are reordered with the rank map and the record's
        // arrays renumbered with the order map, the reverse of the pairing used at init.
        if (selfFeeding)
        {
            ValidateSizes(data.metrics, elementMap);
            CollectAncestors(data, nodeMap);
        }
    }

    /// <summary>
    /// Regularize mode optimizes an existing tetrahedral mesh from connectM; it returns at once
    /// when connectM is empty. A negative total volume is treated as reversed orientation and
    /// handled by RenumberNodes at both ends.
    /// </summary>
    public void Regularize(Tetramesh.data_type data)
    {
        Stopwatch timer = new Stopwatch();

        UInt32 nodeCount = data.pos.cols();
        Boolean reversed;


        // ======================================== INIT


        if (data.connectM.empty()) return;


        WriteStage(/* INIT */0u, ResourceStrings.Lookup(1472299518));


        // check for double points and size
        ValidateMemory(data.pos);
        ValidateIndexMemory(data.connectM);

        // A negative colored-quality sum marks the elements as reversed; the volume is then
        // negated so that later tests see a positive value, and RenumberNodes is applied.
        data.volume = ComputeColoredQuality() / 6.0;
        reversed = data.volume < 0.0;
        if (reversed)
        {
            RenumberNodes();
            data.volume = -data.volume;
        }

        // Ancestors must be current before the neighbor check and the duplicate search that use
        // them.
        RebuildAncestors();


        // A failed neighbor validation is recorded as a data error, but the run continues.
        if (!ValidateNeighbors())
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299884) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_DATA_ERROR, ResourceStrings.Lookup(1472299916), filename_and_Line_number);
        }



        // ======================================== FRONT


        ApplyConnectivity(data, false);


        if (!IsAborted())
        {
            // remove possible double elements
            dense2D_uint duplicates = new dense2D_uint();
            {
                if (!data.colors.empty())
                { // with colors
                    // When colors are given, they are copied into the element colors and the
                    // duplicate search takes them into account.
                    VectorKernels.CopyRange(data.colors, Colors);
                    CavityOps.FindDuplicates((dense2D_uint)Connectivity, (dense2D_uint)Neighbors, data.colors, false, duplicates, (ElementNode)Workspace);
                }
                else // no colors
                    CavityOps.FindDuplicates((dense2D_uint)Connectivity, (dense2D_uint)Neighbors, duplicates, (ElementNode)Workspace);
            }

            // Mark indices are filled from connectB only when the duplicate search marked at least
            // one vertex.
            if (CountMarkedVertices(duplicates, false) > 0u)
                FillMarkIndices(data.connectB);


            ActiveMarks.SaveInputCounts(data);
        }


        // Rebuilds the size map from the current elements before the background mesh check.
        BuildMetricsMesh(data);

        if (HasBackgroundMesh(data.background_mesh))
            NotifyListener();


        if (!IsAborted())
        {
            RebuildBoundaries();
            AllocateIds(data.repulsive_points);
        }



        // Input quality is recorded before optimization so the caller can compare it with Qmin.
        data.Qmin_in = ComputeMinQuality(true);
        data.best_achievable_min_quality = MinQualityRatio((dense2D)Points, data.connectB);
        Status.ResetClockTo(/* INIT */(Int32)MeshStage.INIT, true);



        // ======================================== OPTIMIZATION


        timer.Start();

        if (Settings.optim_level > 0u && !IsAborted())
        {
            WriteStage(/* REGUL */0u, ResourceStrings.Lookup(1472299617));
            OptimizeQuality(!IsInitialMesh(), data.best_achievable_min_quality);
        }

        Status.ResetClockTo(/* REGUL */(Int32)MeshStage.REGUL, true);
        data.optim_time = timer.Elapsed.TotalSeconds;


        if (!HasFailed())
            // stage
            WriteStage(/* REGUL */0u, ResourceStrings.Lookup(1472299670));



        // ======================================== FINAL


        // compute min positive volume
        data.Qmin = GetMinimumQuality();
        if (data.Qmin < 1.0e-12)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_DEGENERATED_ELEMENT, ResourceStrings.Lookup(1472299747), filename_and_Line_number);
        }
        if (data.Qmin < 0.01)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetWarning(Tetramesh.data_type.warning_type.CM2_SHAPE_QUALITY_WARNING, ResourceStrings.Lookup(1472299781), filename_and_Line_number);
        }


        ResetAndExpand(nodeCount, true, true);
        if (Settings.compute_Qh_flag && !IsAborted()) FillHistogram(data.histo_Qh);
        // When orientation was reversed at init, RenumberNodes is applied again here even with
        // default numbering.
        if (reversed || !Settings.default_numbering_flag) RenumberNodes();
        // Export statistics are given 0 as node count here, unlike the mesh and hull modes which
        // pass the input count.
        if (!ExportWithStatistics(data, 0u))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
    }

    // INTERNAL USE ONLY: CONVEX HULL
    public void ConvexHull(Tetramesh.data_type data)
    {
        // Convex hull mode: meshes the point set's hull, optionally enforces the constraints in
        // strict mode, then polishes. The timer covers init and front together.
        UInt32 nodeCount = data.pos.cols();
        Stopwatch timer = new Stopwatch();
        timer.Start();


        // ======================================== INIT


        ValidateMemory(data.pos);
        ApplyConnectivity(data, false);
        Status.ResetClockTo((Int32)MeshStage.INIT, true);



        // ======================================== FRONT


        SeedAndRefine(data.min_box, data.max_box, 10.0, 0.0, Status.ForkWithIteration((Int32)MeshStage.FRONT));
        // Strict constraints add enforcing and node insertion from the first new node index
        // onward.
        if (Settings.strict_constraints_flag && !IsAborted())
        {
            PrepareConstraints(data);
            InsertNodes(nodeCount);
        }

        ResetLabels();
        data.volume = ComputeColoredQuality() / 6.0;
        RebuildVertexAncestry();
        ClassifyBoundary(data);
        // Node and edge errors raised by ClassifyBoundary are cleared, so unenforced nodes or
        // edges do not fail a hull run; other errors remain.
        if (Status.GetErrorState() == Tetramesh.data_type.error_type.CM2_NODE_ERROR || Status.GetErrorState() == Tetramesh.data_type.error_type.CM2_EDGE_ERROR)
            Status.ClearError();

        data.front_time = timer.Elapsed.TotalSeconds;
        Status.ResetClockTo((Int32)MeshStage.FRONT, true);



        // ======================================== OPTIMIZATION


        timer.Restart();

        // Polishing uses optim_level directly as the polish level.
        if (Settings.optim_level > 0u && !IsAborted())
        {
            WriteStage(/* REGUL */0u, ResourceStrings.Lookup(1472299617));
            PolishMesh(Settings.optim_level);
        }

        Status.ResetClockTo((Int32)MeshStage.REGUL, true);
        data.optim_time = timer.Elapsed.TotalSeconds;


        if (!HasFailed())
            WriteStage(/* REGUL */0u, ResourceStrings.Lookup(1472299670));



        // ======================================== FINAL


        if (HasFailed())
        {
            // On failure elements are cleared and volume set to 0 before export.
            ClearElements();
            data.volume = 0.0;
        }

        // Quality is measured after the expand step, on the exported mesh state.
        ResetAndExpand(nodeCount, true, true);
        data.Qmin = GetMinimumQuality();
        if (!ExportWithStatistics(data, nodeCount))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Appends the point matrix to the mesher's vertex storage and reports a memory error if that
    /// fails.
    /// </summary>
    public void ValidateMemory(dense2D points)
    {
        if (!AppendVertexMatrix(points))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Inserts points in the given id order into a new empty element set; failure is reported as a
    /// memory error.
    /// </summary>
    public void ValidateBuffer(dense2D points, dense1D_uint ids)
    {
        if (!InsertVerticesAt(points, new ElementSet(), ids))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Adds the connectivity as an element block at offset 0; failure is reported as a memory
    /// error.
    /// </summary>
    public void ValidateIndexMemory(dense2D_uint connectivity)
    {
        if (!AddElementBlock(connectivity, 0))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Skipped on abort. After marking, hard_nodes_in above nodes_limit raises a node-limit error
    /// but does not stop the run here.
    /// </summary>
    public void ApplyConnectivity(Tetramesh.data_type data, Boolean flag)
    {
        if (IsAborted()) return;

        MarkDataType(data, flag);
        if (data.hard_nodes_in > Settings.nodes_limit)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_NODES_LIMIT_ERROR, ResourceStrings.Lookup(1472299949), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Builds the size map from the local sizes of the current points, then overlays user sizes;
    /// skipped on abort.
    /// </summary>
    public void BuildBackgroundMesh(Tetramesh.data_type data)
    {
        // CHECK
        if (IsAborted()) return;


        // SET BOUNDING BOX
        Metrics.clear();
        // Metrics are cleared and sized to the point count; if that fails, a memory error is
        // recorded and the method returns.
        if (!Metrics.Initialize(Points.cols()))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
            return;
        }


        // LOCAL SIZE
        {
            // Sizes are computed with a LocalSizer factor of 4.0 and only positive values are
            // copied into Metrics.
            LocalSizer sizer = new LocalSizer(4.0);
            dense1D sizes = new dense1D();
            sizer.ComputeSizes(Points, data, sizes);
            Metrics.CopyPositiveTo(sizes, Metrics);
        }


        // User metrics are copied after the computed sizes, so a positive user size replaces the
        // computed value at that node.
        Metrics.CopyPositiveTo(data.metrics, Metrics);
    }

    /// <summary>
    /// Rebuilds the background mesh from only the boundary faces and edges that were enforced, then
    /// recomputes the best achievable quality from those faces. Since ClassifyBoundary pushes IDs
    /// in ascending order, the ID lists are sorted, as the merge pass needs.
    /// </summary>
    public void PruneUnenforced(Tetramesh.data_type data)
    {
        // references
        dense1D_uint faceIds = data.unenforced_boundary_IDs;
        dense1D_uint edgeIds = data.unenforced_edge_IDs;


        // CHECK
        if (IsAborted()) return;


        // select
        Tetramesh.data_type selection = new Tetramesh.data_type(data);
        // The selection starts as a copy of the record with its boundary faces and edges emptied,
        // so only kept columns are appended back.
        selection.connectB.clear_hard();
        selection.connectE.clear_hard();


        dense1D_uint kept = new dense1D_uint();
        // Allocation is checked before the lists are sized; on failure a memory error is recorded
        // and the method returns.
        Boolean allocated = kept.resize(Math.Min(data.connectB.cols(), data.connectE.cols()));
        if (!allocated)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
        if (!allocated) return;

        // The kept list is filled with every face column index 0..n-1, then trimmed by the
        // MergeSortedRuns pass against the unenforced face IDs; the remaining indices select the
        // columns copied into the selection.
        kept.resize(data.connectB.cols());
        ArrayAlgorithms.FillSequentialRange(kept, 0u, kept.size());

        kept.resize(MeshUtils.MergeSortedRuns(kept.begin(), kept.end(), kept, faceIds.begin(), faceIds.end(), faceIds) - kept.begin());
        AdjacencyOps.AppendColumnsByIndex(data.connectB, kept, selection.connectB);

        kept.resize(data.connectE.cols());
        ArrayAlgorithms.FillSequentialRange(kept, 0u, kept.size());

        kept.resize(MeshUtils.MergeSortedRuns(kept.begin(), kept.end(), kept, edgeIds.begin(), edgeIds.end(), edgeIds) - kept.begin());
        AdjacencyOps.AppendColumnsByIndex(data.connectE, kept, selection.connectE);
        // The background mesh is rebuilt from the reduced selection instead of the full record.
        BuildBackgroundMesh(selection);


        // Best achievable quality is recomputed on the selected faces only.
        data.best_achievable_min_quality = MinQualityRatio((dense2D)Points, selection.connectB);
    }

    /// <summary>
    /// Regularize-mode size map: local sizes are computed from the existing elements, then user
    /// metrics overlay them, as in BuildBackgroundMesh.
    /// </summary>
    public void BuildMetricsMesh(Tetramesh.data_type data)
    {
        new LocalSizer(4.0);

        dense1D sizes = new dense1D();
        // The element iterator is created before the abort check, so it exists even when the
        // method returns early.
        ElementIterator elements = CreateElementIterator(true);

        // CHECK
        if (IsAborted()) return;


        // SET BOUNDING BOX
        Metrics.clear();
        if (!Metrics.Initialize(Points.cols()))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
            return;
        }


        // LOCAL SIZE
        LocalSizer.ComputeSizes((dense2D)Points, elements, sizes);


        // adjust current background mesh
        Metrics.CopyPositiveTo(sizes, Metrics);
        // Computed sizes go in first and user metrics second, so positive user values take
        // precedence.
        Metrics.CopyPositiveTo(data.metrics, Metrics);
    }

    /// <summary>
    /// Sets the refiner's node budget to the node limit minus the nodes already assigned, freezes
    /// the given nodes, and runs sampling; a remaining limit of 0 afterwards records a node-limit
    /// warning.
    /// </summary>
    public void RefineNodes(MeshRefiner2 refiner, dense1D_uint frozenNodes)
    {
        // CHECK
        if (IsAborted()) return;


        // NODE AVAILABILITY
        refiner.SetNodesLimit(SubtractAssigned(Settings.nodes_limit));
        refiner.SetFrozenNodes(frozenNodes);
        // Sampling reports progress under the REFINE stage index.
        RunSampling(refiner, Status.ForkWithIteration((Int32)MeshStage.REFINE));


        // ERROR SHIPMENT
        if (refiner.GetNodesLimit() == 0u)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299954) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetWarning(Tetramesh.data_type.warning_type.CM2_NODES_LIMIT_WARNING, ResourceStrings.Lookup(1472300015), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Visits every four-entry column of Connectivity and Neighbors and passes its second and third
    /// entries to SwapDense2DElements; Regularize calls it when the signed volume was negative.
    /// </summary>
    public void RenumberNodes()
    {
        UInt32 count = Connectivity.cols();

        UInt32 j = Connectivity.begin();
        for (UInt32 k = 0u; k < count; k++, j += 4u)
        {
            UInt32 second = Connectivity.getAt(j + 1u);
            UInt32 third = Connectivity.getAt(j + 2u);
            ArrayAlgorithms.SwapDense2DElements(second, third, (dense2D_uint)Connectivity);
        }

        UInt32 m = Neighbors.begin();
        for (UInt32 k = 0u; k < count; k++, m += 4u)
        {
            UInt32 second = Neighbors.getAt(m + 1u);
            UInt32 third = Neighbors.getAt(m + 2u);
            ArrayAlgorithms.SwapDense2DElements(second, third, (dense2D_uint)Neighbors);
        }
    }

    /// <summary>
    /// Reserves storage for refinement based on an estimated element count from the target metric
    /// and gradation. If the reservation fails, it tries once more without a gradation limit, and
    /// only then reports a memory error.
    /// </summary>
    public void OptimizeMesh(UInt32 extraNodes)
    {
        UInt32 hardNodes = ActiveMarks.GetHardCount();
        UInt32 freeElements = GetUsedElementCount() - CountColoredElements();
        Complex metric = new Complex(Settings.target_metric);
        UInt32 estimate = 0u;

        // CHECK
        if (IsAborted()) return;


        // metric evaluation
        ApplyGradation(Settings.max_gradation, metric, ref estimate);


        // The estimate is raised by 20% and truncated: an estimate of 1000 becomes 1200.
        estimate = (UInt32)(1.2 * estimate); // better to allocate a little bit more
        // Nodes needed are the estimate times the tolerance factor plus half the hard nodes,
        // rounded; with estimate 1200, factor 0.5 and 100 hard nodes, needed is 600 + 50 = 650.
        UInt32 needed = (UInt32)ConnectivityBuilder.RoundToNearest(estimate * TetraNodeSet.ToleranceFactor() + 0.5 * hardNodes);
        if (needed > Settings.nodes_limit)
        {
            needed = Settings.nodes_limit;
            estimate = (UInt32)(needed / TetraNodeSet.ToleranceFactor());
        }
        // Reserves for the needed nodes plus the extra allowance, and for the free elements plus
        // the estimate.
        Boolean reserved = TryAcceptPair(needed + extraNodes, freeElements + estimate);


        // second run without gradation limit
        if (!reserved && Settings.max_gradation < Double.MaxValue && metric.IsSet())
        {
            // Retry with unlimited gradation, only when the first reservation failed, a finite
            // gradation was used and a metric is set; here needed is truncated rather than
            // rounded.
            ApplyGradation(Double.MaxValue, metric, ref estimate);
            estimate = (UInt32)(1.2 * estimate);
            needed = (UInt32)(estimate * TetraNodeSet.ToleranceFactor() + 0.5 * hardNodes);
            if (needed > Settings.nodes_limit)
            {
                needed = Settings.nodes_limit;
                estimate = (UInt32)(needed / TetraNodeSet.ToleranceFactor());
            }
            reserved = TryAcceptPair(needed + extraNodes, freeElements + estimate);
        }


        // error shipment
        if (!reserved)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
        }
    }

    /// <summary>
    /// Delegates to ArcWeightEstimator, which writes the element count estimate through the ref
    /// parameter.
    /// </summary>
    public void ApplyGradation(double gradation, Complex metric, ref UInt32 estimate)
    {
        ArcWeightEstimator estimator = new ArcWeightEstimator(this);
        estimator.EstimateCount(gradation, metric, ref estimate);
    }

    /// <summary>
    /// Returns false on abort or an empty mesh; otherwise tries to build a slice of the given mesh
    /// with a zero int per column.
    /// </summary>
    public Boolean HasBackgroundMesh(dense2D_uint mesh)
    {
        if (IsAborted() || mesh.empty()) return false;

        return TryBuildSlice(mesh, new dense1D_int(mesh.cols(), 0));
    }

    /// <summary>
    /// Does nothing on abort or without a current mesh; otherwise rebuilds that mesh's index from a
    /// copy of the points and the valid active vertices.
    /// </summary>
    public void NotifyListener()
    {
        if (IsAborted() || GetCurrentMesh() == null) return;


        dense1D_uint vertices = new dense1D_uint();
        CollectActiveVertices(vertices);
        FilterValidVertices(vertices);

        GetCurrentMesh().RebuildIndex(new dense2D((dense2D)Points), vertices);
    }

    /// <summary>
    /// Returns the number of flagged vertices whose sizes were processed, or 0 on abort or when
    /// none are flagged. With a target metric, those nodes get that uniform size and are smoothed
    /// with the gradation limit; otherwise the metric smoother handles them.
    /// </summary>
    public UInt32 RecoverConstraints(Tetramesh.UpdateProgressDelegate progress)
    {
        // CHECK
        if (IsAborted()) return 0u;


        Complex metric = new Complex(Settings.target_metric);
        dense1D_uint nodes = new dense1D_uint();
        // Flagged vertices are collected and then filtered to valid ones; an empty result returns
        // 0 without changing metrics.
        CollectFlaggedVertices(false, nodes.begin(), ref nodes);
        FilterValidVertices(nodes);


        if (nodes.empty()) return 0u; // nothing to do
        UInt32 count = nodes.size();
        // The uniform metric path returns early, so the metric smoother below runs only when no
        // target metric is set.
        if (metric.IsSet())
        {
            GetMetrics().SetAll(nodes, (double)metric);
            MeshSmoother.SmoothWithDefaultMetric(GetPoints(), GetConnectivity(), ElementFlags.CM2_TETRA4, nodes, false, 0, Settings.max_gradation, GetMetrics());
            return count;
        }


        // smoothing
        MetricSmoother.Smooth(nodes, this, progress);


        return count;
    }

    /// <summary>
    /// Enforces boundary faces and edges for the convex hull path with a node budget of 0. The
    /// mesher is built before the checks; license, data or mode errors in the record, or an abort,
    /// skip the enforcing.
    /// </summary>
    public void PrepareConstraints(Tetramesh.data_type data)
    {
        SurfaceMesher mesher = new SurfaceMesher(this, /* all */0u, Status.ForkWithIteration((Int32)MeshStage.ENFORC));

        dense1D_uint pathological = new dense1D_uint();


        // CHECK
        if (data.error_code == Tetramesh.data_type.error_type.CM2_LICENSE_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_DATA_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_MODE_ERROR) return;
        if (IsAborted()) return;


        // ENFORCING
        mesher.RefineMesh(data.connectB, data.connectE, data.isolated_nodes, pathological);
    }

    /// <summary>
    /// Enforces boundary faces and edges for mesh mode, with a node budget equal to what remains
    /// under nodes_limit; added nodes end up in the pathological list, which MeshFull uses as
    /// Steiner nodes.
    /// </summary>
    public void CollectConstraints(Tetramesh.data_type data, dense1D_uint pathological)
    {
        UInt32 assigned = CountAssignedAncestors();
        // Subtracting the minimum keeps the unsigned result from wrapping: limit 100 with 120
        // assigned gives 0 rather than a huge value.
        UInt32 available = Settings.nodes_limit - Math.Min(Settings.nodes_limit, assigned);
        SurfaceMesher mesher = new SurfaceMesher(this, available, Status.ForkWithIteration((Int32)MeshStage.ENFORC));

        // The output list is cleared before the checks, so it is empty when enforcing is skipped.
        pathological.clear();


        // CHECK
        if (data.error_code == Tetramesh.data_type.error_type.CM2_LICENSE_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_DATA_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_MODE_ERROR) return;
        if (IsAborted()) return;


        // ENFORCING
        mesher.RefineMesh(data.connectB, data.connectE, data.isolated_nodes, pathological);
    }

    /// <summary>
    /// Smooths the mesh around boundary faces that have no owning element, repeating optimizer
    /// passes on the cavities of their nodes until a pass gains 2.0 or less, then rebuilds indexing
    /// and extracts the boundary region.
    /// </summary>
    public void SmoothBoundary(Tetramesh.data_type data)
    {
        dense1D_uint cavityNodes = new dense1D_uint();
        dense1D_uint seeds = new dense1D_uint();
        dense1D_uint cavity = new dense1D_uint();
        MeshOptimizer optimizer = new MeshOptimizer(this, Status.ForkWithTime(0.0, 0u), false, false, false);
        MeshCleaner cleaner = new MeshCleaner(this, Status.ForkWithIteration((Int32)MeshStage.ENFORC));
        dense1D_uint owners = new dense1D_uint();
        dense1D_uint moved = new dense1D_uint();
        UInt32 owner = 0u;
        double gain;


        // CHECK
        if (IsAborted()) return;


        // collect nodes of faces without owner
        Capacity.Reset();
        // Each boundary face without an owner adds its node indices to the seed list; Capacity
        // serves as the mark set for that selection.
        for (UInt32 k = 0u; k < data.connectB.cols(); k++)
        {
            Triangle face = new Triangle(data.connectB.data_col(k), data.connectB);
            if (!TryFindFacetOwner(face, ref owner, owners))
                ConnectivityBuilder.WriteIndicesToArray(0u, (UInt32)face.GetIndices().Length, face.GetIndices(), new MeshUtils.SelectionState(seeds, Capacity));
        }


        // smoothing passes
        optimizer.SetStep(1.0);
        // At least one pass runs; the loop continues while the optimizer's reported gain exceeds
        // 2.0.
        do
        {
            UInt32 moves = 0u;
            UInt32 swaps = 0u;
            Boolean fresh = false;
            cavityNodes.clear();
            for (UInt32 s = seeds.begin(); s != seeds.end(); s++)
            {
                UInt32 seed = seeds.getAt(s);
                CollectCavityFresh(seed, cavity, ref fresh, UInt32.MaxValue);
                ArrayAlgorithms.AppendRangeToDense1D(cavity.begin(), cavity.end(), cavity, cavityNodes.begin(), cavityNodes);
            }
            // Marks are cleared before compaction so duplicate cavity nodes gathered from several
            // seeds are removed on this pass.
            Capacity.Reset();
            cavityNodes.resize(MeshUtils.CompactUnmarked(cavityNodes.begin(), cavityNodes.end(), cavityNodes, Capacity) - cavityNodes.begin());
            // Moves use an unbounded quality range, 5 iterations and 1.05 factors; moved nodes and
            // counts are written through the output arguments.
            gain = optimizer.ApplyMoves(cavityNodes, 0.0, Double.MaxValue, 5u, false, false, 1.05, 1.05, moved, ref moves, ref swaps, owners);
        } while (gain > 2.0);

        // Element indexing is reset after the moves, before the region is extracted from the
        // boundary faces.
        ResetElementIndexing();
        cleaner.ExtractRegion(data.connectB);
    }

    /// <summary>
    /// Fills the pathological and unenforced face, edge and node ID lists, and turns leftover
    /// inactive entities and the result of the classification into errors or warnings. Returns
    /// without change when the record already holds a license, data, mode or memory error.
    /// </summary>
    public void ClassifyBoundary(Tetramesh.data_type data)
    {
        UInt32 faceCount = data.connectB.cols();
        UInt32 edgeCount = data.connectE.cols();
        UInt32 unmatchedFaces = 0u;
        dense1D_uint touched = new dense1D_uint();


        // CHECK
        if (data.error_code == Tetramesh.data_type.error_type.CM2_LICENSE_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_DATA_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_MODE_ERROR || data.error_code == Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR) return;


        // The four lists are cleared first, so each call reflects only the current mesh.
        data.pathological_boundary_IDs.clear();
        data.unenforced_boundary_IDs.clear();
        data.unenforced_edge_IDs.clear();
        data.unenforced_node_IDs.clear();


        // BOUNDARY ELEMENTS
        for (UInt32 k = 0u; k < faceCount; k++)
        {
            Triangle face = new Triangle(data.connectB.data_col(k), data.connectB);
            // Faces with repeated nodes are skipped entirely, neither unenforced nor pathological.
            if (face.HasDistinctNodes())
            {
                if (!FacetTouchesColored(face, touched))
                {
                    data.unenforced_boundary_IDs.push_back(k);


                    // A face counts as unmatched only when it touches no colored element at all
                    // and is not in the inactive marks; this count later selects which warning
                    // location texts are used.
                    if (touched.empty() && !InactiveMarks.ContainsFace(face))
                        unmatchedFaces++;
                }


                // Faces held in the inactive marks are recorded as pathological whether or not
                // they were enforced.
                if (InactiveMarks.ContainsFace(face))
                    data.pathological_boundary_IDs.push_back(k);
            }
        }


        // EDGES
        for (UInt32 k = 0u; k < edgeCount; k++)
        {
            EdgeKey edge = new EdgeKey(data.connectE.data_col(k), (dense1D_uint)data.connectE);
            // Edges that are valid but touch no colored element are recorded as unenforced.
            if (edge.IsValid() && !EdgeTouchesColored(edge, touched))
                data.unenforced_edge_IDs.push_back(k);
        }


        // NODES
        UInt32 nodeCount = GetActiveMarks().GetActiveNodeCount();
        // A flagged node is unenforced when its ancestor element is not colored.
        for (UInt32 k = 0u; k < nodeCount; k++)
        {
            UInt32 ancestor = Ancestors.getAt(k);
            if (GetActiveMarks().IsNodeFlagged(k) && !IsElementColored(ancestor))
                data.unenforced_node_IDs.push_back(k);
        }


        // WARNINGS
        if (Settings.strict_constraints_flag)
        {
            // In strict mode, inactive nodes, edges or primary faces each raise an error; the
            // warnings below are recorded in both modes.
            if (InactiveMarks.GetHardCount() > 0u)
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300017) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetError(Tetramesh.data_type.error_type.CM2_NODE_ERROR, ResourceStrings.Lookup(1472300081), filename_and_Line_number);
            }
            if (InactiveMarks.GetEdgeSet().Count != 0)
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300096) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetError(Tetramesh.data_type.error_type.CM2_EDGE_ERROR, ResourceStrings.Lookup(1472300180), filename_and_Line_number);
            }
            if (InactiveMarks.GetPrimaryFaces().Count != 0)
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300199) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetError(Tetramesh.data_type.error_type.CM2_FACE_ERROR, ResourceStrings.Lookup(1472300283), filename_and_Line_number);
            }
        }
        // These warnings are recorded whether or not strict mode is on.
        if (InactiveMarks.GetHardCount() > 0u)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472300017) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetWarning(Tetramesh.data_type.warning_type.CM2_NODE_DISCARDED, ResourceStrings.Lookup(1472300298), filename_and_Line_number);
        }
        if (InactiveMarks.GetEdgeSet().Count != 0)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472300096) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetWarning(Tetramesh.data_type.warning_type.CM2_EDGE_DISCARDED, ResourceStrings.Lookup(1472300311), filename_and_Line_number);
        }
        if (InactiveMarks.GetPrimaryFaces().Count != 0)
        {
            Status.SetWarning(Tetramesh.data_type.warning_type.CM2_FACE_DISCARDED, ResourceStrings.Lookup(1472300320), ResourceStrings.Lookup(1472300365));
        }
        // Both branches report unenforced faces, edges and nodes with the same warning types; they
        // differ in the location texts passed, and only the zero-unmatched branch also warns on
        // zero volume with boundary faces present.
        if (unmatchedFaces == 0u)
        {
            if (!data.connectB.empty() && data.volume == 0.0)
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_BOUNDARY_WARNING, ResourceStrings.Lookup(1472300430), filename_and_Line_number);
            }
            if (!data.unenforced_boundary_IDs.empty())
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300452) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_FACE_DISCARDED, ResourceStrings.Lookup(1472300320), filename_and_Line_number);
            }
            if (!data.unenforced_edge_IDs.empty())
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300539) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_EDGE_DISCARDED, ResourceStrings.Lookup(1472300311), filename_and_Line_number);
            }
            if (!data.unenforced_node_IDs.empty())
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300623) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_NODE_DISCARDED, ResourceStrings.Lookup(1472300298), filename_and_Line_number);
            }
        }
        else
        {
            if (!data.unenforced_boundary_IDs.empty())
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300675) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_FACE_DISCARDED, ResourceStrings.Lookup(1472300320), filename_and_Line_number);
            }
            if (!data.unenforced_edge_IDs.empty())
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300748) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_EDGE_DISCARDED, ResourceStrings.Lookup(1472300311), filename_and_Line_number);
            }
            if (!data.unenforced_node_IDs.empty())
            {
                StackTrace stackTrace = new StackTrace(true);
                String filename = stackTrace.GetFrame(0).GetFileName();
                Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
                String filename_and_Line_number = ResourceStrings.Lookup(1472300798) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
                Status.SetWarning(Tetramesh.data_type.warning_type.CM2_NODE_DISCARDED, ResourceStrings.Lookup(1472300298), filename_and_Line_number);
            }
        }
        // A zero boundary sign with boundary faces present records a boundary warning.
        if (!data.connectB.empty() && data.boundary_sgn == 0)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299723) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetWarning(Tetramesh.data_type.warning_type.CM2_BOUNDARY_WARNING, ResourceStrings.Lookup(1472300840), filename_and_Line_number);
        }
    }


    /// <summary>
    /// For each selected node, tries local moves on the edges to its neighbors, longest edge first,
    /// and keeps a move when every new edge touching a node numbered at or above firstNewNode is
    /// shorter than the edge being worked on. The whole sweep repeats until a sweep makes no
    /// replacement.
    /// </summary>
    public void InsertNodes(UInt32 firstNewNode)
    {
        BoundLimits limits = new BoundLimits();
        StepControl step = new StepControl(this, 1.0, false);
        dense1D_uint cavity = new dense1D_uint();
        dense1D_uint replaced = new dense1D_uint();
        dense1D_uint neighbors = new dense1D_uint();
        dense2D_uint destroyed = new dense2D_uint();
        dense2D_uint created = new dense2D_uint();
        dense1D qualities = new dense1D();
        List<Tuple<double, UInt32>> candidates = new List<Tuple<double, UInt32>>();
        EdgeKey edge = new EdgeKey();
        // Move indices returned by MeshCore are recorded here; BitArray.Set throws for indices of
        // 32 or more, so moves must stay under 32.
        BitArray usedMoves = new BitArray(32);
        CostModel complex = new CostModel();
        FaceCollector faces = new FaceCollector(new TetraNodeSet(), true);
        UInt32 move = 0u;
        Boolean fresh = false;
        Boolean changed;


        // Repeats full sweeps while any replacement succeeded in the previous sweep.
        do
        {
            changed = false;
            for (UInt32 k = 0u; k < SelectedNodes.size(); k++)
            {
                UInt32 node = SelectedNodes.getAt(k);
                edge.SetValueAt(0u, node);
                CollectCavityFresh(node, cavity, ref fresh, UInt32.MaxValue);
                // Selected nodes are marked so the neighbor search leaves them out of the
                // candidate list.
                Capacity.Reset();
                Capacity.MarkRange(SelectedNodes.begin(), SelectedNodes.end(), SelectedNodes);
                neighbors.clear();
                FindIncidentElementsFiltered(cavity, neighbors.begin(), new MeshUtils.SelectionState(neighbors, Capacity));


                // order adjacent nodes by edge measure
                candidates.Clear();
                for (UInt32 p = neighbors.begin(); p != neighbors.end(); p++)
                {
                    UInt32 neighbor = neighbors.getAt(p);
                    if (p >= firstNewNode)
                        IsMarked(neighbor);

                    UInt32 other = neighbors.getAt(p);
                    edge.SetValueAt(1u, other);
                    double measure = edge.Distance((dense2D)Points);
                    // The measure is stored negated, so the sorting acts on the longest edges
                    // first.
                    candidates.Add(new Tuple<double, UInt32>(-measure, other));
                }
                // Candidates are sorted by the comparer; with lengths 2.0 and 3.0 stored as -2.0
                // and -3.0, the 3.0 edge is tried first.
                candidates.Sort(new LongestFirstComparer());


                // analyze
                for (Int32 c = 0; c != candidates.Count; c++)
                {
                    UInt32 target = candidates[c].Item2;
                    edge = new EdgeKey(node, target);
                    CollectEdgeCavityFresh(edge, cavity, neighbors, ref fresh, UInt32.MaxValue);
                    // The used-move set is cleared per candidate edge, so each edge can try every
                    // move once.
                    usedMoves.SetAll(false);


                    Boolean improved = false;
                    while (!improved)
                    {
                        // The bound passed to MeshCore is reset to 1e-12 on each attempt.
                        double bound = 1.0e-12;
                        limits.MeshCore(node, target, neighbors, step, complex, usedMoves, (BoundLimits.NodeMarks)faces, ref move, destroyed, created, qualities, ref bound);


                        // CHECK
                        if (move == UInt32.MaxValue) break;
                        // A move index of UInt32.MaxValue means no move is left, which ends the
                        // attempts for this edge without improvement.
                        usedMoves.Set((Int32)move, true);


                        // worst measure of the new edges touching new nodes
                        double worst = 0.0;
                        // Only created edges with at least one endpoint at or above firstNewNode
                        // count towards the worst length.
                        for (UInt32 e = 0u; e < created.cols(); e++)
                        {
                            edge = new EdgeKey(created.data_col(e), (dense1D_uint)created);
                            UInt32 first = edge.ValueAt(0u);
                            UInt32 second = edge.ValueAt(1u);
                            if (first >= firstNewNode || second >= firstNewNode)
                            {
                                double measure = edge.Distance((dense2D)Points);
                                worst = Math.Max(worst, measure);
                            }
                        }


                        // For an edge of length 2.0, the new edges must stay below 1.999999999998;
                        // when no created edge touches a new node, worst is 0 and the move counts
                        // as an improvement.
                        improved = worst < 0.999999999999 * (-candidates[c].Item1);
                    }
                    // The sweep is marked as changed only when the element replacement itself
                    // succeeds.
                    if (improved && TryReplaceElements(cavity, destroyed, qualities, replaced))
                        changed = true;
                }
            }
        }
        while (changed);
    }

    /// <summary>
    /// Runs the main optimization with all Settings flags and the remaining node budget; when the
    /// result is still poor, it rebuilds boundaries and runs a second pass two levels lower,
    /// sharing the same budget.
    /// </summary>
    public void OptimizeQuality(Boolean fullOptimization, Double referenceQuality)
    {
        MeshOptimizer optimizer = new MeshOptimizer(this, Status.ForkWithIteration((Int32)MeshStage.REGUL), true, fullOptimization, true);

        // The budget is the node limit minus already assigned nodes, and the optimizer updates it
        // through the ref argument.
        UInt32 available = SubtractAssigned(Settings.nodes_limit);


        // CHECK
        if (Settings.optim_level == 0u || IsAborted()) return;


        // START
        optimizer.SetStep(Settings.shape_quality_weight);
        optimizer.Optimize(Settings.optim_level, ref available, Settings.node_smoothing_flag, Settings.node_inserting_flag, Settings.node_removing_flag, Settings.shell_remeshing_flag, Settings.no_clamped_edges_flag, 1u);


        // additional pass on poor output quality
        Double quality = GetMinimumQuality();
        // Poor means below 0.01 and below a tenth of the reference: with reference 0.3 the cutoff
        // is min(0.01, 0.03) = 0.01, so quality 0.005 is poor and 0.02 is not. With optim_level 4,
        // the second pass runs at level 2.
        Boolean poor = quality < 0.01 && quality < 0.1 * referenceQuality;
        if (Settings.optim_level > 2u && poor && !IsAborted())
        {
            RebuildBoundaries();
            optimizer.Optimize(Settings.optim_level - 2u, ref available, Settings.node_smoothing_flag, Settings.node_inserting_flag, Settings.node_removing_flag, Settings.shell_remeshing_flag, Settings.no_clamped_edges_flag, 1u);
        }
    }

    /// <summary>
    /// Light optimization with a zero node budget and its own time fork; returns on abort.
    /// </summary>
    public void PolishMesh(UInt32 level)
    {
        // CHECK
        if (IsAborted()) return;


        // START
        MeshOptimizer optimizer = new MeshOptimizer(this, Status.ForkWithTime(0.0, 0u), false, false, false);
        UInt32 available = 0u;
        optimizer.SetStep(1.0);
        // Node smoothing, inserting and removing are off and shell remeshing is on, so no nodes
        // are added or moved by this call.
        optimizer.Optimize(level, ref available, false, false, false, true, false, 1u);
    }

    /// <summary>
    /// Returns the lowest quality over boundary triangles with distinct nodes, starting from 1.0,
    /// so the result is at most 1; no faces gives 0.0, and a list whose faces all repeat nodes
    /// gives 1.0.
    /// </summary>
    public Double MinQualityRatio(dense2D points, dense2D_uint faces)
    {
        UInt32 k;
        Double Qbest = 1.0, Q;
        UInt32 count = faces.cols();


        // CHECK
        if (faces.empty()) return 0.0;


        // EVALUATION
        for (k = 0u; k < count; k++)
        {
            UInt32 face = faces.data_col(k);
            // Triangles with repeated node indices are skipped.
            if (Triangle.HasDistinctEntriesIn(face, faces))
            {
                Double H = Triangle.ComputeMeasureFromDense(points, face, faces);
                Double s = 1.4142135623730951 * H;
                // With s = sqrt(2)·H, a measure H of 1 gives Q = 1.4142 / 1.4142 = 1, while H of
                // 0.5 gives 0.7071 / 1.2071, about 0.586.
                Q = s / (1.0 + s - H);
                if (Q < Qbest) Qbest = Q;
            }
        }

        return Qbest;
    }

    /// <summary>
    /// Checks again whether each unenforced edge and face is present in the final mesh, removing
    /// those that are not from the active marks and keeping only their IDs in the unenforced lists.
    /// Then it computes the hard output counts; with no elements in connectM the counts stay 0 and
    /// the lists are left unchanged.
    /// </summary>
    public void FinalizeHardCounts(Tetramesh.data_type data)
    {
        GrowableVector sorted = new GrowableVector();


        // index
        dense1D_uint offsets = new dense1D_uint(), adjacency = new dense1D_uint();
        UInt32 read, write, k;
        Triangle face;
        EdgeKey edge;


        // constants
        UInt32 boundaries = System.Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);


        // I/O FEEDBACK
        data.hard_faces_out = data.hard_edges_out = data.hard_nodes_out = 0u;
        if (data.connectM.empty()) return;


        // BOUNDARY EDGES
        if (!data.unenforced_edge_IDs.empty())
        {
            // Builds the sorted node list and a per-node element adjacency for the unenforced
            // edges, which TryInsertEdge searches.
            GeometryUtil.AccumulateColumnRangesKo(data.connectE, data.unenforced_edge_IDs, sorted.begin(), sorted, new EdgeKey());
            BuildNodeAdjacency(sorted, 0u, offsets, adjacency);


            // Read and write positions compact the list in place: an ID is kept only when its edge
            // was not found in the mesh.
            read = write = data.unenforced_edge_IDs.begin();
            for (k = 0u; k < data.unenforced_edge_IDs.size(); k++, read++)
            {
                UInt32 id = data.unenforced_edge_IDs.getAt(read);
                edge = new EdgeKey(data.connectE.data_col(id), (dense1D_uint)data.connectE);
                if (!TryInsertEdge(edge, sorted, offsets, adjacency))
                {
                    ActiveMarks.RemoveEdge(edge);
                    data.unenforced_edge_IDs.insert(write, data.unenforced_edge_IDs.getAt(read));
                    write++;
                }
            }
            // The list is shortened to the kept IDs.
            data.unenforced_edge_IDs.resize(write - data.unenforced_edge_IDs.begin());
        }


        // BOUNDARY FACES
        if (!data.unenforced_boundary_IDs.empty())
        {
            GeometryUtil.AccumulateColumnRangesPi(data.connectB, data.unenforced_boundary_IDs, sorted.begin(), sorted, new Triangle());
            BuildNodeAdjacency(sorted, 0u, offsets, adjacency);


            read = write = data.unenforced_boundary_IDs.begin();
            for (k = 0u; k < data.unenforced_boundary_IDs.size(); k++, read++)
            {
                UInt32 id = data.unenforced_boundary_IDs.getAt(read);
                face = new Triangle(data.connectB.data_col(id), data.connectB);
                // A face not found in the mesh is removed from the marks, and each of its boundary
                // edges is checked the same way.
                if (!TryInsertFace(face, sorted, offsets, adjacency))
                {
                    ActiveMarks.RemoveFace(face);
                    // Each face edge missing from the mesh is also removed from the active marks.
                    for (UInt32 b = 0u; b < boundaries; b++)
                    {
                        edge = face.GetNeighbors(b);
                        if (!TryInsertEdge(edge, sorted, offsets, adjacency))
                            ActiveMarks.RemoveEdge(edge);
                    }

                    data.unenforced_boundary_IDs.insert(write, data.unenforced_boundary_IDs.getAt(read));
                    write++;
                }
            }
            // After compaction, the list holds only faces still absent from the mesh; the hard
            // output counts below are read from the updated marks.
            data.unenforced_boundary_IDs.resize(write - data.unenforced_boundary_IDs.begin());
        }


        // I/O FEEDBACK
        data.hard_nodes_out = ActiveMarks.GetHardCount() - data.unenforced_node_IDs.size();
        data.hard_edges_out = ActiveMarks.GetEntryCount();
        data.hard_faces_out = ActiveMarks.TotalCount();
    }
    // true: edge still exists in the mesh
    public Boolean TryInsertEdge(EdgeKey edge, GrowableVector sorted, dense1D_uint offsets, dense1D_uint adjacency)
    {
        // Locates both end nodes in the sorted node list and searches their element ranges for a
        // common element, which proves the edge exists. Nodes outside the ancestor array or
        // without an ancestor return false at once.
        UInt32 slot, first, firstEnd, second, secondEnd, value;
        Boolean found = false;
        UInt32 none = UInt32.MaxValue;


        // check
        for (UInt32 k = 0u; k < 2u; k++)
        {
            // Both nodes must have an ancestor element.
            UInt32 node = edge.ValueAt(k);
            if (node >= Ancestors.size() || Ancestors.getAt(node) == none)
                return false;
        }


        // range of the first node
        UInt32 firstNode = edge.ValueAt(0u);
        slot = sorted.IndexOf(firstNode);
        if (slot == none) return false;

        // Each node's elements lie in adjacency between offsets[slot] and offsets[slot + 1].
        first = adjacency.begin() + offsets.getAt(slot);
        firstEnd = adjacency.begin() + offsets.getAt(slot + 1u);


        // range of the second node
        UInt32 secondNode = edge.ValueAt(1u);
        slot = sorted.IndexOf(secondNode);
        if (slot == none) return false;

        second = adjacency.begin() + offsets.getAt(slot);
        secondEnd = adjacency.begin() + offsets.getAt(slot + 1u);


        // search for a common element
        while (!found && first < firstEnd && second < secondEnd)
        {
            // Two-pointer intersection that relies on ascending ranges: with {3, 7, 9} and {2, 7},
            // the second advances past 2, the first past 3, and 7 matches.
            value = adjacency.getAt(first);
            if (value < adjacency.getAt(second)) first++;
            else if (adjacency.getAt(second) < value) second++;
            else
            {
                value = adjacency.getAt(first);
                TetraNodeSet.FaceIndexFromEdgeRefAcc(edge, GetElementOffset(value), Connectivity, adjacency);
                found = true;
            }
        }

        return found;
    }
    // true: face still exists in the mesh
    public Boolean TryInsertFace(Triangle face, GrowableVector sorted, dense1D_uint offsets, dense1D_uint adjacency)
    {
        // Same idea as TryInsertEdge for three nodes: each node's ancestor is checked, its element
        // range is looked up, and a three-way walk searches for an element shared by all of them.
        UInt32 slot, first, firstEnd, second, secondEnd, third, thirdEnd;
        Boolean found = false;
        UInt32 none = UInt32.MaxValue;


        // check
        UInt32 count = face.CountBoundaries();
        // Any node without an ancestor, or outside the ancestor array, makes the face absent.
        for (UInt32 k = 0u; k < count; k++)
        {
            UInt32 node = face.GetNodeAt(k);
            if (node >= Ancestors.size() || Ancestors.getAt(node) == none)
                return false;
        }


        // range of the first node
        UInt32 firstNode = face.GetNodeAt(0u);
        slot = sorted.IndexOf(firstNode);
        if (slot == none) return false;

        first = adjacency.begin() + offsets.getAt(slot);
        firstEnd = adjacency.begin() + offsets.getAt(slot + 1u);


        // range of the second node
        UInt32 secondNode = face.GetNodeAt(1u);
        slot = sorted.IndexOf(secondNode);
        if (slot == none) return false;

        second = adjacency.begin() + offsets.getAt(slot);
        secondEnd = adjacency.begin() + offsets.getAt(slot + 1u);


        // range of the third node
        UInt32 thirdNode = face.GetNodeAt(2u);
        slot = sorted.IndexOf(thirdNode);
        if (slot == UInt32.MaxValue) return false;

        third = adjacency.begin() + offsets.getAt(slot);
        thirdEnd = adjacency.begin() + offsets.getAt(slot + 1u);


        // search for a common element
        while (!found && first < firstEnd && second < secondEnd && third < thirdEnd)
        {
            // The cursor whose value is behind the others is advanced; the walk ends when a common
            // element is found or any range is used up.
            UInt32 a = adjacency.getAt(first);
            UInt32 b = adjacency.getAt(second);
            if (a < adjacency.getAt(second) || a < adjacency.getAt(third)) first++;
            else if (adjacency.getAt(second) < a || b < adjacency.getAt(third)) second++;
            else if (adjacency.getAt(third) < a || adjacency.getAt(third) < b) third++;
            else
            {
                TetraNodeSet.FindOppositeNode(face, GetElementOffset(a), adjacency);
                found = true;
            }
        }

        return found;
    }

    /// <summary>
    /// Builds a node insertion order and its inverse rank from the boundary faces: nodes of the
    /// faces first as the selector orders them, then edge nodes, then isolated nodes, and finally
    /// nodes referenced by none of these. The order fills the first map, the ranks the second; a
    /// failed reservation is reported as a memory error.
    /// </summary>
    public void BuildNeighborhood(Tetramesh.data_type data, UInt32 nodeCount, dense1D_uint order, dense1D_uint rank)
    {
        dense1D_uint offsets = new dense1D_uint(), indices = new dense1D_uint();
        NeighborGraph graph = new NeighborGraph();
        NearestSelector selector = new NearestSelector();
        UInt32 none = UInt32.MaxValue;
        Int32 status = 0;


        // queueing
        order.clear();
        rank.clear();
        // Status -199 marks a failed reservation and leads to the memory error below.
        if (!order.reserve(nodeCount, 1u)
         || !rank.reserve(nodeCount, 1u))
            status = /* CM2_MEMORY_EXHAUSTION */-199;


        // check
        if (status < 0)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
            return;
        }


        // stores elements of each node
        status = SparseStructureBuilder.ComputeDefaultConnectivity(data.connectB, offsets, indices);
        // A negative status from the connectivity builder is reported as a memory error and stops
        // the method.
        if (status < 0)
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
            return;
        }


        // The selector writes the ordered nodes into order; count records how many were ordered.
        graph.Load(offsets, indices);
        selector.CollectSmallest(graph, order, false);


        // ranks of the ordered nodes
        UInt32 count = order.size();
        // Both maps grow to the full node count, with UInt32.MaxValue marking nodes not yet
        // placed.
        order.resize(nodeCount, none);
        rank.resize(nodeCount, none);
        UInt32 orderBase = order.begin();
        UInt32 rankBase = rank.begin();
        // rank is the inverse of order: if order holds nodes 4, 1, 2, then rank[4] = 0, rank[1] =
        // 1 and rank[2] = 2.
        for (UInt32 k = 0u; k < count; k++)
        {
            UInt32 node = order.getAt(orderBase + k);
            rank.insert(rankBase + node, k);
        }


        // NODES OF EDGES
        if (count < nodeCount && !data.connectE.empty())
            for (UInt32 e = 0u; e < data.connectE.cols(); e++)
            {
                // Edge end nodes not yet ranked are appended after the face nodes, each getting
                // the next rank.
                UInt32 node = data.connectE.functorMethod(0u, e);
                if (rank.getAt(rankBase + node) == none)
                {
                    rank.insert(rankBase + node, count);
                    order.insert(orderBase + count, node);
                    count++;
                }
                node = data.connectE.functorMethod(1u, e);
                if (rank.getAt(rankBase + node) == none)
                {
                    rank.insert(rankBase + node, count);
                    order.insert(orderBase + count, node);
                    count++;
                }
            }


        // EMBEDDED NODES
        if (count < nodeCount && !data.isolated_nodes.empty())
        {
            // Isolated nodes not yet ranked are appended after the edge nodes.
            UInt32 it = data.isolated_nodes.begin();
            for (UInt32 k = 0u; k < data.isolated_nodes.size(); k++, it++)
            {
                UInt32 node = data.isolated_nodes.getAt(it);
                if (rank.getAt(rankBase + node) == none)
                {
                    rank.insert(rankBase + node, count);
                    order.insert(orderBase + count, node);
                    count++;
                }
            }
        }


        // FINALIZATION
        if (count < nodeCount)
        {
            // Unplaced nodes get ranks 0 upward in ascending node index, and placed nodes move up
            // by the number of unplaced ones. With 5 nodes ranked 4 to 0, 1 to 1 and 2 to 2, nodes
            // 0 and 3 get ranks 0 and 1, and nodes 4, 1 and 2 become 2, 3 and 4.
            UInt32 shift = nodeCount - count;
            ArrayAlgorithms.RotateBlocks(order.begin(), order.begin() + count, order.end(), order);
            count = 0u;
            for (UInt32 node = 0u; node < nodeCount; node++)
            {
                UInt32 current = rank.getAt(rankBase + node);
                if (current == none)
                {
                    rank.insert(rankBase + node, count);
                    order.insert(orderBase + count, node);
                    count++;
                }
                else
                {
                    current = rank.getAt(rankBase + node);
                    rank.insert(rankBase + node, current + shift);
                }
            }
        }
    }

    /// <summary>
    /// Reorders the size list by the given index map; failure is reported as a memory error.
    /// </summary>
    public void ValidateSizes(dense1D sizes, dense1D_uint ids)
    {
        if (!ConvexHullTool.ConvexHullOptions.Reorder(sizes, ids))
        {
            StackTrace stackTrace = new StackTrace(true);
            String filename = stackTrace.GetFrame(0).GetFileName();
            Int32 lineNumber = stackTrace.GetFrame(0).GetFileLineNumber() + 2;
            String filename_and_Line_number = ResourceStrings.Lookup(1472299817) + filename + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
            Status.SetError(Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472299850), filename_and_Line_number);
            return;
        }
    }

    /// <summary>
    /// Renumbers every node-indexed array of the record through the map, including element,
    /// boundary, edge and background connectivity, isolated nodes, unenforced node IDs and
    /// ancestors, so all of them stay in one numbering.
    /// </summary>
    public void CollectAncestors(Tetramesh.data_type data, dense1D_uint map)
    {
        MeshChecks.Renumber((dense1D_uint)data.connectM, map);
        MeshChecks.Renumber((dense1D_uint)data.connectB, map);
        MeshChecks.Renumber((dense1D_uint)data.connectE, map);
        MeshChecks.Renumber(data.isolated_nodes, map);
        MeshChecks.Renumber((dense1D_uint)data.background_mesh, map);
        MeshChecks.Renumber(data.unenforced_node_IDs, map);
        MeshChecks.Renumber(data.ancestors, map);
    }

    // creates stages
    public void SetProgressWeights(ProgressTracker tracker)
    {
        // One weight slot per stage, with unused stages left at 0; each mode's weights add up to
        // 1, for example 0.01 + 0.09 + 0.1 + 0.55 + 0.25 for mesh mode.
        dense1D weights = new dense1D(System.Convert.ToUInt32(MeshStage.FINAL) + 1u, 0.0);
        if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.MESH_MODE)
        {
            weights.insert(System.Convert.ToUInt32(MeshStage.INIT), 0.01);
            weights.insert(System.Convert.ToUInt32(MeshStage.FRONT), 0.09);
            weights.insert(System.Convert.ToUInt32(MeshStage.ENFORC), 0.1);
            weights.insert(System.Convert.ToUInt32(MeshStage.REFINE), 0.55);
            weights.insert(System.Convert.ToUInt32(MeshStage.REGUL), 0.25);
        }
        else if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.REGULARIZE_MODE)
        {
            weights.insert(System.Convert.ToUInt32(MeshStage.INIT), 0.1);
            weights.insert(System.Convert.ToUInt32(MeshStage.REGUL), 0.9);
        }
        else if (Settings.basic_mode == Tetramesh.settings_type.basic_mode_type.CONVEX_HULL_MODE)
        {
            weights.insert(System.Convert.ToUInt32(MeshStage.INIT), 0.1);
            weights.insert(System.Convert.ToUInt32(MeshStage.FRONT), 0.9);
        }
        // Unknown modes leave every weight at 0.
        tracker.SetStageWeights(weights);
    }
}
