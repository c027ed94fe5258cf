/*
 * Wraps a tetrahedral mesher behind a class that can only be built with a token whose MD5 digest
 * matches a stored string. run builds a mesher and a refiner, resets the per-run outputs of a
 * data_type, meshes it under the shared settings and records the timing. data_type holds both the
 * input (a 3-row position matrix, boundary facets, edges, isolated and repulsive nodes, background
 * mesh and metrics) and the output (tetrahedra, colors, counters, qualities, histograms, stage
 * times, error and warning codes). It can also validate, copy, report, save and load that content
 * through a labelled text file. settings_type holds the mode switch and tuning values that run
 * hands to the mesher.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;

namespace devDept.Meshing
{

public class Tetramesh{

	/// <summary>
	/// Kept across calls: run assigns this object to each new mesher, so changes made between two
	/// runs take effect on the next one.
	/// </summary>
	public settings_type settings = new settings_type();

	/// <summary>
	/// A null token is rejected before any hashing; otherwise the MD5 text from VerifyToken must
	/// equal the stored string exactly, or an exception is thrown. The default argument is null, so
	/// parameterless construction always throws.
	/// </summary>
	public Tetramesh(string token=null)
	{
		if (token == null || VerifyToken(token) != ResourceStrings.Get(1472306787)){
			throw new Exception(ResourceStrings.Get(1472306840));
		}
	}

	/// <summary>
	/// Encodes the token as ASCII, hashes it with MD5 and appends each of the 16 digest bytes,
	/// formatted with a stored format string, in digest order. Because the encoding is ASCII,
	/// non-ASCII characters are replaced before hashing, so two tokens differing only in such
	/// characters give the same result.
	/// </summary>
	static string VerifyToken(string token){
		MD5    md5  = MD5.Create();
		byte[] intp = Encoding.ASCII.GetBytes(token);
		byte[] hash = md5.ComputeHash(intp);
		var sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
			sb.Append(hash[i].ToString(ResourceStrings.Get(1472306852)));
		return sb.ToString();
	}

	/// <summary>
	/// Call order matters: the caller fills data and settings first; run then resets outputs,
	/// meshes through RunMesh with the optional progress callback, its texts and the log, and
	/// finally writes total_time and speed back into data.
	/// </summary>
	public void run(data_type data, UpdateProgressDelegate upd = null, string[] progressTexts = null, StringBuilder log = null)
	{
		// This mesher gets its own refiner instance, but the refiner passed to RunMesh below is a
		// separate one built with the current settings.
		TetrameshMesher m = new TetrameshMesher(new SegmentMath(3u), new MeshConfig(), new QualityEvaluator(), 
			                      new ElementSet(new SegmentMath(3u)), 
			                      new MeshRefiner2(new TetraNodeSet(), 
			                             new CoordinateSolver(), 
			                             new NeighborSearcher(new SegmentMath(3u)), 
			                             new SegmentMath(3u), 
			                             new QualityEvaluator()), 
			                      new RefinementOptions(), 
			                      new ConvexHullTool.ConvexHullOptions());

		// The stopwatch starts after the mesher is built, so total_time covers the reset, the
		// clearing and RunMesh but not construction.
		Stopwatch sw = new Stopwatch();
		sw.Start();
		// ResetToDefaults clears only output fields; the input arrays and connectM and colors
		// survive it.
		data.ResetToDefaults();
		// In REGULARIZE_MODE the existing tetrahedra and their colors are left in place for the
		// mesher; in every other mode they are emptied, so elements from a previous run on the
		// same data_type are not carried in.
		if (settings.basic_mode != settings_type.basic_mode_type.REGULARIZE_MODE){
			data.connectM.clear();
			data.colors.clear();
		}

		m.Settings = settings;

		MeshRefiner2 t = new MeshRefiner2(settings, new TetraNodeSet(), new CoordinateSolver(), new NeighborSearcher(new SegmentMath(3u)), new SegmentMath(3u), new QualityEvaluator());
		t.SetFlags(false, false);

		m.RunMesh(data, t, upd, progressTexts, log);

		data.total_time = sw.Elapsed.TotalSeconds;
		// Speed is only set when elements were produced; otherwise it keeps the 0 from the reset.
		// For example, 12000 elements in 0.5 s gives 24000 elements/s, and a zero elapsed time
		// gives double.MaxValue instead of dividing by zero.
		if (data.nefs > 0 ){
			data.speed = data.total_time > 0.0 ? data.nefs / data.total_time : double.MaxValue;
		}
	}


	/// <summary>
	/// Shared input/output record for one meshing job; every array field is created at construction
	/// and refilled in place by clear, the copy helpers and load rather than replaced.
	/// </summary>
	public class data_type{ 

		public uint nefs;				//number of elements
		public uint nods;				//number of nodes
		public uint total_nods;

		/// <summary>
		/// One column per node and, when not empty, exactly three rows; its column count is the
		/// node count every index check below compares against.
		/// </summary>
		public dense2D pos = new dense2D();
		public dense2D_uint connectB = new dense2D_uint();
		public dense2D_uint connectE = new dense2D_uint();

		public dense1D_uint isolated_nodes = new dense1D_uint();
		public dense1D_uint repulsive_points = new dense1D_uint();
		public dense2D_uint background_mesh = new dense2D_uint();
		public dense1D metrics = new dense1D();

		/// <summary>
		/// Tetrahedra, checked as four-node elements against the node count; also the input mesh in
		/// REGULARIZE_MODE.
		/// </summary>
		public dense2D_uint connectM = new dense2D_uint();
		
		public uint hard_nodes_in;		// Number of hard nodes	in
		public uint hard_edges_in;		// Number of hard edges	in
		public uint hard_faces_in;		// Number of hard faces	in
		public uint hard_nodes_out;	// Number of hard nodes	out
		public uint hard_edges_out;	// Number of hard edges	out
		public uint hard_faces_out;	// Number of hard faces	out
		
		public uint Steiner_nodes;
		public dense1D_uint unenforced_boundary_IDs = new dense1D_uint();
		public dense1D_uint unenforced_edge_IDs = new dense1D_uint();
		public dense1D_uint unenforced_node_IDs = new dense1D_uint();

		public dense1D_uint pathological_boundary_IDs= new dense1D_uint();
		/// <summary>
		/// Either empty or holding one entry per column of connectM, as checked by
		/// __check_io_data_arrays_and_constraints.
		/// </summary>
		public dense1D_int colors = new dense1D_int();
		public dense2D_uint neighbors = new dense2D_uint();
		public dense1D_uint ancestors = new dense1D_uint();
		public dense1D shape_qualities = new dense1D();

		public double volume;
		public double Qmin_in;		// min shape quality  in
		public double Qmin;									// out: the min shape quality
		public double best_achievable_min_quality;  // out: the best achievable min shape quality
		public histogram histo_Qs = new histogram();		//out: Shape histogram
		public histogram histo_Qh = new histogram();		//out: Height shape histogram
		public double[] min_box = new double [3];							//out. Box
		public double[] max_box = new double [3];							//out. Box

		public int subdomains;
		public int boundary_sgn;
											
		/// <summary>
		/// The 256-character initial values do not last: every constructor either resets these to
		/// empty via clear or copies them from another instance.
		/// </summary>
		public string msg1 = new string(new char[256]);
		public string msg2 = new string(new char[256]);

		public double front_time;		//Time required by the front stage in [s].
											
		public double refine_time;	//Time required by the refinement stage in [s].

		public double optim_time;		//Time required by the optimisation stage in [s].

		public double total_time;		//Total computation time in [s].

		public double speed;	//	Meshing speed in [elements/s].

		public enum error_type{
		//No error:
			CM2_NO_ERROR							= 0,
		//
		//Error Type:
			CM2_LICENSE_ERROR						= -100,
			CM2_MODE_ERROR							= -101,
			CM2_DATA_ERROR							= -102,
			CM2_NODES_LIMIT_ERROR				= -103,
			CM2_NODE_ERROR							= -104,
			CM2_EDGE_ERROR							= -105,
			CM2_FACE_ERROR							= -106,
			CM2_BOUNDARY_ERROR					= -107,
			CM2_DEGENERATED_ELEMENT				= -108,
			CM2_BACKGROUND_MESH_ERROR			= -109,
			CM2_SYSTEM_MEMORY_ERROR				= -199,
			CM2_INTERNAL_ERROR					= -200
		};
		public error_type error_code;		//out: the returned error code

		public enum warning_type{
		//No warning:
			CM2_NO_WARNING							= 0,
		//
		//Warning Type:
			CM2_INTERRUPTION						= -10,
			CM2_NODES_LIMIT_WARNING				= -11,
			CM2_NODE_DISCARDED					= -12,
			CM2_EDGE_DISCARDED					= -13,
			CM2_FACE_DISCARDED					= -14,
			CM2_BOUNDARY_WARNING				= -15,
			CM2_SHAPE_QUALITY_WARNING			= -16
		};
		public warning_type warning_code;	//out: the returned warning code

		public data_type(){
			clear();
		}
		/// <summary>
		/// Copies the scalars, histograms, boxes and messages through __copy_non_persistent, then
		/// each array again with copy.
		/// </summary>
		public data_type(data_type cpy){
			__copy_non_persistent(cpy);
			pos.copy(cpy.pos);
			connectM.copy(cpy.connectM);
			colors.copy(cpy.colors);
			connectB.copy(cpy.connectB);
			connectE.copy(cpy.connectE);
			isolated_nodes.copy(cpy.isolated_nodes);
			repulsive_points.copy(cpy.repulsive_points);
			background_mesh.copy(cpy.background_mesh);
			metrics.copy(cpy.metrics);
			unenforced_boundary_IDs.copy(cpy.unenforced_boundary_IDs); 
			unenforced_edge_IDs.copy(cpy.unenforced_edge_IDs);
			unenforced_node_IDs.copy(cpy.unenforced_node_IDs);
			pathological_boundary_IDs.copy(cpy.pathological_boundary_IDs);
			neighbors.copy(cpy.neighbors);
			ancestors.copy(cpy.ancestors);
			shape_qualities.copy(cpy.shape_qualities);
		}
		/// <summary>
		/// Starts from a cleared record and takes positions from P and three-node boundary facets
		/// from connectT3; every other field stays empty or zero.
		/// </summary>
		public data_type(dense2D P, dense2D_uint connectT3){
			clear(); 
			pos.CopyFrom(P);  
			connectB.CopyFrom(connectT3);
		}


		/// <summary>
		/// Same copy as the copy constructor, on an existing instance; returning this allows the
		/// call to be chained.
		/// </summary>
		data_type __copy(data_type i){	
			__copy_non_persistent(i);
			pos.copy(i.pos);
			connectM.copy(i.connectM);
			colors.copy(i.colors);
			connectB.copy(i.connectB);
			connectE.copy(i.connectE);
			isolated_nodes.copy(i.isolated_nodes);
			repulsive_points.copy(i.repulsive_points);
			background_mesh.copy(i.background_mesh);
			metrics.copy(i.metrics);
			unenforced_boundary_IDs.copy(i.unenforced_boundary_IDs); 
			unenforced_edge_IDs.copy(i.unenforced_edge_IDs);
			unenforced_node_IDs.copy(i.unenforced_node_IDs);
			pathological_boundary_IDs.copy(i.pathological_boundary_IDs);
			neighbors.copy(i.neighbors);
			ancestors.copy(i.ancestors);
			shape_qualities.copy(i.shape_qualities);
			return this;
		}

		/// <summary>
		/// min_box and max_box are copied element-wise into this instance's own arrays, and the
		/// messages through string.Copy, so no array is shared with the source.
		/// </summary>
		void __copy_non_persistent(data_type i){					// Copy all the content of the struct data_type.
			pos.CopyFrom(i.pos);
			connectM.CopyFrom(i.connectM);
			connectB.CopyFrom(i.connectB);
			connectE.CopyFrom(i.connectE);
			isolated_nodes.CopyFrom(i.isolated_nodes);
			repulsive_points.CopyFrom(i.repulsive_points);
			background_mesh.CopyFrom(i.background_mesh);
			metrics.CopyFrom(i.metrics);
			unenforced_boundary_IDs.CopyFrom(i.unenforced_boundary_IDs); 
			unenforced_edge_IDs.CopyFrom(i.unenforced_edge_IDs);
			unenforced_node_IDs.CopyFrom(i.unenforced_node_IDs);
			pathological_boundary_IDs.CopyFrom(i.pathological_boundary_IDs);
			colors.CopyFrom(i.colors);
			hard_nodes_in = i.hard_nodes_in;
			hard_edges_in = i.hard_edges_in;
			hard_faces_in = i.hard_faces_in;
			hard_nodes_out = i.hard_nodes_out; 
			hard_edges_out = i.hard_edges_out;
			hard_faces_out = i.hard_faces_out;
			Steiner_nodes = i.Steiner_nodes;
			neighbors.CopyFrom(i.neighbors);
			ancestors.CopyFrom(i.ancestors);
			shape_qualities.CopyFrom(i.shape_qualities);
			histo_Qs.CopyFrom(i.histo_Qs);
			histo_Qh.CopyFrom(i.histo_Qh);
			volume=i.volume;
			Qmin_in = i.Qmin_in;
			Qmin = i.Qmin;
			best_achievable_min_quality = i.best_achievable_min_quality;
			VectorKernels.CopyRange(i.min_box, min_box);
			VectorKernels.CopyRange(i.max_box, max_box);
			subdomains = i.subdomains;
			boundary_sgn = i.boundary_sgn;
			error_code = i.error_code;
			warning_code = i.warning_code;
			msg1 = string.Copy(i.msg1);
			msg2 = string.Copy(i.msg2);
			nefs = i.nefs;
			nods = i.nods;
			total_nods = i.total_nods;
			front_time = i.front_time;
			refine_time = i.refine_time;
			optim_time = i.optim_time;
			total_time = i.total_time;
			speed = i.speed;
		}



		bool __valid_data(){
			return __check_io_data_arrays_and_constraints() == 0;
		}

		/// <summary>
		/// Returns the code of the first failed check, in this fixed order: -1 positions not three
		/// rows, -2 facets, -3 edges, -4 isolated nodes, -5 repulsive points, -6 tetrahedra, -7
		/// background mesh, -8 metrics, -12 colors; 0 when all pass. With 10 position columns, an
		/// isolated_nodes entry of 10 gives -4.
		/// </summary>
		int __check_io_data_arrays_and_constraints(){
			uint num_nodes = pos.cols();

			if (!pos.empty()){
				if (pos.rows() != 3) {
					return -1;
				}
			}

			if (!MeshChecks.CheckConnectivity(connectB, ElementFlags.CM2_FACET3, num_nodes)) {
				return -2;
			}
			if (!MeshChecks.CheckConnectivity(connectE, ElementFlags.CM2_EDGE2, num_nodes)) {
				return -3;
			}
			if (!isolated_nodes.empty()){
				// Only the largest index is compared against the node count, so this rejects a
				// list when any of its entries is out of range.
				if (Convert.ToUInt32(VectorKernels2.MaximumValueUIntDense(isolated_nodes)) >= num_nodes) {
					return -4;
				}
			}
			// Same largest-index test as for isolated nodes, against the same node count.
			if (!repulsive_points.empty()){
				if (Convert.ToUInt32(VectorKernels2.MaximumValueUIntDense(repulsive_points)) >= num_nodes) {
					return -5;
				}
			}
			if (!MeshChecks.CheckConnectivity(connectM, ElementFlags.CM2_TETRA4, num_nodes)) {
				return -6;
			}
			if (!MeshChecks.CheckConnectivity(background_mesh, ElementFlags.CM2_TETRA4, num_nodes)) {
				return -7;
			}

			// Derives index lists from background_mesh; metrics is then judged against bl_max, so
			// metrics is only checked relative to the background mesh.
			dense1D_uint bl_max = new dense1D_uint();
			dense1D_uint bl_unq = new dense1D_uint();
			DenseMeshOperations.UnionUniqueIndicesFromMatrix(bl_max, background_mesh, bl_unq);

			if (!MetricValidator.AreConsistent(bl_max, metrics)){
				return -8;
			}
			
			// An empty color list is allowed; otherwise 500 tetrahedra need exactly 500 colors.
			if (!colors.empty() && colors.size() != connectM.cols()){
				return -12;
			}

			return 0;
		}

		/// <summary>
		/// Copies out positions and tetrahedra only; the caller's matrices are overwritten, and the
		/// other outputs stay in this record.
		/// </summary>
		public void extract(dense2D P, dense2D_uint connectTH4){
			// get the output
			P.CopyFrom(pos);
			connectTH4.CopyFrom(connectM);
		}

		/// <summary>
		/// Builds the faces of the tetrahedra, sorts them into KBsi, then lets GetBoundaryElements
		/// match connectB against those faces, writing into KBs and the count passed by reference.
		/// The resizes before that change the stored connectM and connectB in place.
		/// </summary>
		public void get_elements_on_boundaries(dense1D_uint KBs, ref uint nbr_elfe_boundaries){

			if (connectM.cols() > 4){
				connectM.resize(4, connectM.cols()); 
			}

			if (connectB.cols() > 3){
				connectB.resize(3, connectB.cols()); 
			}

			dense2D_uint faces = new dense2D_uint();										// Get the boundary faces of the volume mesh 
			ConnectivityBuilder.BuildConnectivity(connectM, ElementFlags.CM2_TETRA4, false, faces);
			
			dense1D_uint KBsi = new dense1D_uint();
			MeshChecks.SortFaces(faces, KBsi);
	
			MeshChecks.GetBoundaryElements(connectB,
				connectM, faces , KBsi,
				ElementFlags.CM2_TETRA4,
				KBs,
				ref nbr_elfe_boundaries);
	
		}
		/// <summary>
		/// Empties the input arrays and the colors, then resets every output, leaving the record as
		/// a newly constructed one.
		/// </summary>
		public void clear(){																						// clear the fields in the struct data_type
			pos.clear_hard();
			connectM.clear_hard();
			connectB.clear_hard();
			connectE.clear_hard();
			isolated_nodes.clear_hard();
			repulsive_points.clear_hard();
			background_mesh.clear_hard();
			metrics.clear_hard();
			
			colors.clear_hard();
			ResetToDefaults();
		}
		/// <summary>
		/// Resets only results and counters; pos, connectB, connectE, isolated_nodes,
		/// repulsive_points, background_mesh, metrics, connectM and colors are left alone, which is
		/// what lets run call it without losing input.
		/// </summary>
		internal void ResetToDefaults(){
			
			// Twelve bounds copied into a twelve-element vector below; copy_n copies as many
			// values as the vector's size, so changing this list means changing that size too.
			double [] init_hist_Qs = new double [] 
				{0.0, 0.01, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0}; 
			// Above 1.0 the bounds mirror those below it as reciprocals (1/0.9 ≈ 1.11, 1/0.5 = 2,
			// 1/0.1 = 10), and double.MaxValue closes the last range above 10. This list has 21
			// values, matching the vector size below.
			double [] init_hist_Qh = new double [] 
				{ 0.0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0,
			      1.11, 1.25, 1.43, 1.67, 2.0, 2.5, 3.33, 5.0, 10.0, double.MaxValue};
		
			dense1D hist_bounds_Qs = new dense1D(12u);
			dense1D hist_bounds_Qh = new dense1D(21u); 

			error_code = error_type.CM2_NO_ERROR;									// error code
			warning_code = warning_type.CM2_NO_WARNING;						// warning code
			msg1 = msg2 = string.Empty;											// messages
	
			hard_nodes_in = 0;
			hard_edges_in = 0;
			hard_faces_in = 0;
			hard_nodes_out = 0;
			hard_edges_out = 0;
			hard_faces_out = 0;
			Steiner_nodes = 0;																	// Steiner nodes 

			unenforced_boundary_IDs.clear_hard();
			unenforced_edge_IDs.clear_hard();
			unenforced_node_IDs.clear_hard();
			pathological_boundary_IDs.clear();
		
			neighbors.clear_hard();
			ancestors.clear_hard();
			shape_qualities.clear_hard();										// shape quality in elements mesh

			VectorKernels.copy_n(0u, init_hist_Qs, 0u, hist_bounds_Qs, hist_bounds_Qs.size());
			 
			VectorKernels.copy_n(0u, init_hist_Qh, 0u, hist_bounds_Qh, hist_bounds_Qh.size());
			 
			// New histogram objects replace the old ones, so a reference taken to a previous
			// histogram still sees the previous object.
			histo_Qs = new histogram(hist_bounds_Qs);	                            // hist. bounds
			histo_Qh = new histogram(hist_bounds_Qh);
			
			
			volume = 0d;																				// volume
			Qmin_in = 0d;
			Qmin = 0d;																        // min shape quality
			best_achievable_min_quality = 0d;
			// The boxes are zeroed in place, keeping the same three-element arrays.
			VectorKernels2.FillArray(0d, min_box);
			VectorKernels2.FillArray(0d, max_box);
			
			subdomains = 0;
			boundary_sgn = 0;
			front_time = 0d;
			refine_time = 0d;
			optim_time = 0d;
			nefs = 0;
			nods = 0;
			total_nods = 0;
			total_time = 0d;
			speed = 0d;
		}
		void __clear_hard_faced_pathological_boundary_IDs(dense1D_uint l, dense1D_uint idx){
		}



		/// <summary>
		/// Writes a section header, then the hard in/out counts, node and element counts,
		/// unenforced boundaries, subdomains, volume, minimum and best achievable quality, Steiner
		/// nodes, stage times and total time with speed, and finally an error or warning line with
		/// both messages.
		/// </summary>
		public void __print_info(data_type info, StreamWriter strm){
			ReportWriter.WriteSection(strm, ResourceStrings.Get(1472305602), ResourceStrings.Get(1472305639), 40);

			strm.Write(ResourceStrings.Get(1472305653) + info.hard_nodes_out.ToString() + ResourceStrings.Get(1472305692) + info.hard_nodes_in.ToString() + ResourceStrings.Get(1472305687));
			strm.Write(ResourceStrings.Get(1472305707) + info.hard_edges_out.ToString() + ResourceStrings.Get(1472305692) + info.hard_edges_in.ToString() + ResourceStrings.Get(1472305687));
			strm.Write(ResourceStrings.Get(1472305714) + info.hard_faces_out.ToString() + ResourceStrings.Get(1472305692) + info.hard_faces_in.ToString() + ResourceStrings.Get(1472305687));

			strm.Write(ResourceStrings.Get(1472305749) + info.nods.ToString() + ResourceStrings.Get(1472300953));
			strm.Write(ResourceStrings.Get(1472305788) + info.nefs.ToString() + ResourceStrings.Get(1472300953));
			strm.Write(ResourceStrings.Get(1472305799) + info.unenforced_boundary_IDs.size().ToString() + ResourceStrings.Get(1472300953));
			strm.Write(ResourceStrings.Get(1472305838) + ((uint)info.subdomains).ToString() + ResourceStrings.Get(1472300953));

			// Positive volumes are rounded to a whole number with Math.Round, so 1234.6 prints as
			// 1235; zero or negative volumes are printed with a format string instead.
			if (info.volume > 0.0) { double verify1 = Math.Round(info.volume); strm.Write(ResourceStrings.Get(1472305841) + verify1.ToString() + ResourceStrings.Get(1472300953)); }
			else { strm.Write(string.Format(ResourceStrings.Get(1472305880), info.volume.ToString(ResourceStrings.Get(1472305916)) + ResourceStrings.Get(1472300953))); 
			}
 
			strm.Write(string.Format(ResourceStrings.Get(1472305933), 
					info.Qmin.ToString(ResourceStrings.Get(1472305916)) + ResourceStrings.Get(1472305937) + info.best_achievable_min_quality.ToString(ResourceStrings.Get(1472305916))) + ResourceStrings.Get(1472305955));

			strm.Write(ResourceStrings.Get(1472305978) + Steiner_nodes.ToString() + ResourceStrings.Get(1472300953));
			
		strm.Write(string.Format(ResourceStrings.Get(1472306013), info.front_time.ToString(ResourceStrings.Get(1472306017)) + ResourceStrings.Get(1472306037)));
		 
		strm.Write(string.Format(ResourceStrings.Get(1472306062), info.refine_time.ToString(ResourceStrings.Get(1472306017))) + ResourceStrings.Get(1472306037));
			
		strm.Write(string.Format(ResourceStrings.Get(1472306066), info.optim_time.ToString(ResourceStrings.Get(1472306017))) + ResourceStrings.Get(1472306037));

			// The double.MaxValue speed that run sets for a zero elapsed time fails this test and
			// selects the second form, which appends an extra suffix to the speed.
			if (speed < float.MaxValue) { strm.Write(string.Format(ResourceStrings.Get(1472306102), info.total_time.ToString(ResourceStrings.Get(1472306017)) + ResourceStrings.Get(1472306135), info.speed.ToString(ResourceStrings.Get(1472306017))) + ResourceStrings.Get(1472306153)); }
			else { strm.Write(string.Format(ResourceStrings.Get(1472306102), info.total_time.ToString(ResourceStrings.Get(1472306017)) + ResourceStrings.Get(1472306135), info.speed.ToString(ResourceStrings.Get(1472306017)) + ResourceStrings.Get(1472306174))); }
			
			// An error line ends the report early, so a warning is not printed alongside an error.
			if (info.error_code != data_type.error_type.CM2_NO_ERROR){
				strm.Write(ResourceStrings.Get(1472306183) + (info.error_code).ToString() + ResourceStrings.Get(1472305692) + msg1 + ResourceStrings.Get(1472306197));
				strm.Write(msg2 + ResourceStrings.Get(1472300953));
				return;
			}

			if (info.warning_code != data_type.warning_type.CM2_NO_WARNING){
				strm.Write(ResourceStrings.Get(1472306223) + (info.warning_code).ToString() + ResourceStrings.Get(1472305692) + msg1 + ResourceStrings.Get(1472306197));
				strm.Write(msg2 + ResourceStrings.Get(1472300953));
			}
		}

		/// <summary>
		/// Writes the report through MeshReport, stops there if an error code is set, and otherwise
		/// prints each histogram that has hits, writing its heading to both the console and the
		/// stream.
		/// </summary>
		public void print_info(StreamWriter strm){ 
			MeshReport.WriteReport(this, strm); 
			if (error_raised()){ return;}

			if (histo_Qs.total_hits() > 0) { Console.Write(ResourceStrings.Get(1472306239)); strm.Write(ResourceStrings.Get(1472306239)); histogram.print(histo_Qs, strm); }
			if (histo_Qh.total_hits() > 0) { Console.Write(ResourceStrings.Get(1472306284)); strm.Write(ResourceStrings.Get(1472306284)); histogram.print(histo_Qh, strm); }
		}

		/// <summary>
		/// Overwrites any existing file. Each section is written under a label using the same
		/// string IDs that load matches, so a label changed here must also be changed there.
		/// </summary>
		public void save(string filename, uint precision = 16){

			StreamWriter strm = new StreamWriter(filename, false);


			// Write header
			strm.Write(ResourceStrings.Get(1472306333));
			strm.Write(ResourceStrings.Get(1472306393));
			// Local time, read once, so every field of the header comes from the same moment.
			DateTime dt = DateTime.Now;
			strm.Write(ResourceStrings.Get(1472306429));
			strm.Write(ResourceStrings.Get(1472306436) + dt.ToString(ResourceStrings.Get(1472306455)) + ResourceStrings.Get(1472301108) + dt.Date.ToString(ResourceStrings.Get(1472306473)) + ResourceStrings.Get(1472301108) + dt.Year.ToString() + ResourceStrings.Get(1472300953));
			strm.Write(ResourceStrings.Get(1472306464) + dt.ToString(ResourceStrings.Get(1472306483)) + ResourceStrings.Get(1472301108) + dt.ToString(ResourceStrings.Get(1472306455)) + ResourceStrings.Get(1472301108) + dt.ToString(ResourceStrings.Get(1472306473)) + ResourceStrings.Get(1472301108) + dt.ToString(ResourceStrings.Get(1472306501)) + ResourceStrings.Get(1472301108) + dt.Year.ToString() + ResourceStrings.Get(1472300953));
			strm.Write(MeshReport.Prefix + ResourceStrings.Get(1472300953));
			__print_info(this, strm);

			// positions
			strm.Write(ResourceStrings.Get(1472306522));
			strm.Write(ResourceStrings.Get(1472306537));
			MatrixFileIO.WriteDense2DFormatted(strm, pos, ResourceStrings.Get(1472306557));
			strm.Write(ResourceStrings.Get(1472306551));	
			MatrixFileIO.WriteDense2DUintFormatted(strm, connectB, ResourceStrings.Get(1472306566));
			strm.Write(ResourceStrings.Get(1472306583));	
			MatrixFileIO.WriteDense2DUintFormatted(strm, connectE, ResourceStrings.Get(1472306598));


			strm.Write(ResourceStrings.Get(1472306615));
			VectorTextIO.WriteUintVector(strm, isolated_nodes, ResourceStrings.Get(1472306652), 20u);
						

			strm.Write(ResourceStrings.Get(1472306667));
			MatrixFileIO.WriteDense2DUintFormatted(strm, background_mesh, ResourceStrings.Get(1472306675));

			strm.Write(ResourceStrings.Get(1472306713));
			VectorTextIO.WriteDoubleVector(strm, metrics, ResourceStrings.Get(1472306729), 6u);

			//elements
			strm.Write(ResourceStrings.Get(1472306751));
			MatrixFileIO.WriteDense2DUintFormatted(strm, connectM, ResourceStrings.Get(1472306766));
			strm.Write(ResourceStrings.Get(1472306783));
			VectorTextIO.WriteIntVector(strm, colors, ResourceStrings.Get(1472306796), 20u);
	
			strm.Close();
		}
		/// <summary>
		/// Returns 0 or the last code a section reader gave; -2 when no position block was read
		/// successfully; otherwise the first negative reader code, which ends the loop.
		/// </summary>
		public int load(string filename){

			StreamReader file = new StreamReader(filename); 		
			string strng;
			bool p_read=false;
			int rtn_code = 0;

			// Clearing first means any section missing from the file leaves its field empty rather
			// than holding earlier content.
			clear(); // clear the struct data_type (both vectors and prims)

			if (file == null){return -1;}

			// Lines that match no label are skipped, so sections may appear in any order and
			// unknown lines are ignored. An empty file yields null on the first read, which the
			// guard below tolerates, and it ends with -2.
			do{
				strng = file.ReadLine();

				// Removes a trailing carriage return so labels match on CRLF files.
				if (!string.IsNullOrEmpty(strng) && strng[strng.Length - 1] == '\r') strng = strng.Remove(strng.Length-1);

				// Positions are the only required section; p_read turns true only when their
				// reader returns a non-negative code.
				if (strng == ResourceStrings.Get(1472306557)){
					rtn_code = MatrixFileIO.ReadDense2D(file, pos);  
					p_read = rtn_code >= 0;
					continue;
				}
				if (strng == ResourceStrings.Get(1472306566)){
					rtn_code = MatrixFileIO.ReadDense2DUint(file, connectB);
					continue;
				}
				if (strng == ResourceStrings.Get(1472306598)){
					rtn_code = MatrixFileIO.ReadDense2DUint( file, connectE);
					continue;
				}
				if (strng == ResourceStrings.Get(1472306652)){
					rtn_code = VectorTextIO.ReadUintVector(file, isolated_nodes);
					continue;
				}
				if (strng == ResourceStrings.Get(1472306675)){
					rtn_code = MatrixFileIO.ReadDense2DUint(file, background_mesh);
					continue;
				}
				if (strng == ResourceStrings.Get(1472306729)){
					rtn_code = VectorTextIO.ReadDoubleVectorWithLabel(file, metrics, strng);
					continue;
				}
				if (strng == ResourceStrings.Get(1472306766)){
					rtn_code = MatrixFileIO.ReadDense2DUint(file, connectM);
					continue;
				}
				if (strng == ResourceStrings.Get(1472306796)){
					rtn_code = VectorTextIO.ReadIntVectorWithLabel(file, colors, strng); // No check
					continue;
				}
			}while (rtn_code >= 0 && !file.EndOfStream); // just exit when rtn_code is < 0 or the end of file is reached.
			// If reading the positions failed, this also turns that reader's code into -2.
			if (!p_read){rtn_code = -2;}

			file.Close();

			return rtn_code;
		}
		/// <summary>
		/// Used by print_info to skip the histograms after a failed run.
		/// </summary>
		public Boolean error_raised(){ return error_code != error_type.CM2_NO_ERROR; }
		Boolean warning_raised(){ return warning_code != warning_type.CM2_NO_WARNING; }
	}


	public delegate bool UpdateProgressDelegate(string text, int percent);

	/// <summary>
	/// Tuning values for a run. __init assigns the same defaults as the constructor, so both need
	/// to change together.
	/// </summary>
	public class settings_type{
		public enum basic_mode_type{ MESH_MODE=0, REGULARIZE_MODE=1, CONVEX_HULL_MODE=2 };

	public basic_mode_type basic_mode;	// the basic mode switch
		
	public bool strict_constraints_flag;
	public int subdomains_forcing;
	public bool refine_flag;
	public bool use_default_background_mesh_flag;// always use default background mesh
	// optimisation
	public bool node_smoothing_flag;		// Node smoothing
	public bool node_inserting_flag;		// Point insertion
	public bool node_removing_flag;		// Point deletion
	public bool shell_remeshing_flag;
	// others
	public bool no_clamped_edges_flag;
	public bool default_numbering_flag;
	public bool compute_Qh_flag;
	public uint nodes_limit;					// Control the requested number of nodes
	public uint optim_level;					// Intensity of the requested mesh optimization
	public double target_metric;			// Global mesh resolution
	public double max_gradation;			// Global mesh gradation
	public double shape_quality_weight;	// Shape quality weight. A value inside [0,1].
	public double length_upper_bound;	// Max edge length
	// progress message
	public IntPtr display_hdl;
	public bool interrupt_hdl;
	public Object pass_thru;
	public double progress_start;
	public double progress_range;

	public StreamWriter outputFile;

	public settings_type(){
		basic_mode = settings_type.basic_mode_type.MESH_MODE;									
		strict_constraints_flag=true;
		subdomains_forcing = 0;
		refine_flag = true;
		use_default_background_mesh_flag = false;
		// optimisation
		node_smoothing_flag = true;
		node_inserting_flag = true;
		node_removing_flag = true;
		shell_remeshing_flag = true;
		// others
		no_clamped_edges_flag = false;
		default_numbering_flag = true;
		compute_Qh_flag = false;
		// Defaults to the largest uint value.
		nodes_limit = uint.MaxValue;
		optim_level = 3;
		target_metric = 0;
		max_gradation = 0.5;
		shape_quality_weight = 0.6;
		length_upper_bound = 1.414;
		interrupt_hdl = false;
		pass_thru = null;
		progress_start = 0.0;
		progress_range = 1.0;
	}

	bool __valid_settings(){
		return __check_input_parameters() == 0;
	}

	/// <summary>
	/// Returns -14, -15 or -16 for the first bad value, or 0; for example a shape_quality_weight of
	/// 1.2 gives -15. These codes do not overlap the data check codes.
	/// </summary>
	int __check_input_parameters(){
		if (max_gradation < 0.0) {
			return -14;
		} //Invalid gradation, the value must be >= 0.0.
		if (shape_quality_weight < 0.0 || shape_quality_weight > 1.0) {
			return -15;
		} //Invalid quality_weight, the value must be in [0.0, 1.0].
		if (length_upper_bound <= 0.0) {
			return -16;
        } //Invalid max_edge_length, the value must be > 0.0.
		return 0;
	}
	void __init(){
		// basics
		basic_mode = settings_type.basic_mode_type.MESH_MODE;
		strict_constraints_flag = true;
		subdomains_forcing = 0;
		refine_flag = true;

		use_default_background_mesh_flag = false;
		// optimisation
		node_smoothing_flag = true;
		node_inserting_flag = true;
		node_removing_flag = true;
		shell_remeshing_flag = true;
		// others
		no_clamped_edges_flag = false;
		default_numbering_flag = true;
		compute_Qh_flag = false;
		nodes_limit = uint.MaxValue;
		optim_level = 3;
		target_metric = 0.0;
		max_gradation = 0.5;
		shape_quality_weight = 0.6;
		length_upper_bound = 1.414;
		interrupt_hdl = false;
		pass_thru = null;
		progress_start = 0.0;
		progress_range = 1.0;
	}

}


}
}
