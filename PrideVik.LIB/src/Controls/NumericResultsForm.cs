/*
 * Shows finite-element results from a FemMesh as rows in a sortable details ListView and writes
 * the visible table to a CSV file. The constructor classifies the mesh once by its first element,
 * then FillListView builds rows either one per mesh vertex or one per element/local-node pair.
 * Each row is passed to FillVertexValue, which appends cells through AddItem, and AddItem creates
 * each column the first time its caption appears. The radio buttons and check boxes are read only
 * while filling, so a change takes effect when Update is pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Windows.Forms;
using System.Globalization;

namespace PrideVik.LIB.Controls
{
    public partial class NumericResultsForm : Form
    {
        /// <summary>
        /// May be null; the constructor and Update both skip filling in that case.
        /// </summary>
        FemMesh _femMesh;
        /// <summary>
        /// Rebuilt on every fill; rows collect here and are added to the list view in one call at
        /// the end.
        /// </summary>
        List<ListViewItem> _items;
        /// <summary>
        /// Worked out once in the constructor and used by every later fill to pick which casts and
        /// result fields to read.
        /// </summary>
        FemElementsType _elementsType;

        public NumericResultsForm(FemMesh femMesh)
        {
            InitializeComponent();

            _femMesh = femMesh;
            _elementsType = GetFemElementsType(_femMesh);

            // With no mesh or an unrecognised element type the list view is left unconfigured and
            // empty.
            if (_femMesh != null && _elementsType != FemElementsType.None)
            {
                InitializeListView();
                FillListView();
            }
        }

        /// <summary>
        /// Only the first element is inspected, so the mesh is assumed to hold one element kind,
        /// and Elements must have at least one entry. The tests run in this order and the first
        /// match wins, so any type that would also pass a later test is classed by the earlier one.
        /// </summary>
        internal static FemElementsType GetFemElementsType(FemMesh femMesh)
        {
            if (femMesh == null) return FemElementsType.None;

            if (femMesh.Elements[0] is Beam2D) return FemElementsType.Beam2D;
            if (femMesh.Elements[0] is Beam) return FemElementsType.Beam3D;
            if (femMesh.Elements[0] is Element2D) return FemElementsType.Element2D;
            if (femMesh.Elements[0] is Element3D) return FemElementsType.Element3D;
            return FemElementsType.None;
        }

        private void InitializeListView()
        {
            itemsListView.View = View.Details;
            itemsListView.AllowColumnReorder = true;
            itemsListView.FullRowSelect = true;
            itemsListView.GridLines = true;
            itemsListView.ListViewItemSorter = new ListViewColumnSorter();
            itemsListView.Sorting = SortOrder.Ascending;
        }

        private void FillListView()
        {
            // Columns are cleared as well as rows, so the column set always matches the options
            // chosen for this fill.
            itemsListView.Items.Clear();
            itemsListView.Columns.Clear();
            _items = new List<ListViewItem>();

            // Node view makes one row per vertex. The vertex itself is passed as the result
            // object, so the vertices must be NodeBeam or Node instances, or the casts in
            // FillVertexValue throw InvalidCastException. The local index 0 is not read on this
            // path.
            if (nodeRadioBtn.Checked)
            {
                for (int i = 0; i < _femMesh.Vertices.Length; i++)
                {
                    Point3D vertex = _femMesh.Vertices[i];
                    FillVertexValue(vertex, i, 0, vertex);
                }
            }
            else
            {
                // Element view makes one row per element per connected node. For example, 10
                // elements with 4 connections each give 40 rows, and a vertex shared by several
                // elements appears once for each.
                for (int i = 0; i < _femMesh.Elements.Length; i++)
                {
                    Element e = _femMesh.Elements[i];
                    for (int j = 0; j < e.Connection.Length; j++)
                    {
                        int vertexIndex = e.Connection[j];
                        Point3D vertex = _femMesh.Vertices[vertexIndex];

                        ListViewItem mainItem;
                        // Material becomes the first cell when checked, and the element index
                        // follows it as a sub-item.
                        if (materialCheckBox.Checked)
                        {
                            mainItem = AddItem("Material", e.Material.Description);
                            AddItem("Element", i.ToString(CultureInfo.InvariantCulture), mainItem);
                        }
                        else
                        {
                            mainItem = AddItem("Element", i.ToString(CultureInfo.InvariantCulture));
                        }

                        // LocalNode is the node's position j in the element's connection array.
                        // The same j indexes that element's per-node result arrays.
                        AddItem("LocalNode", j.ToString(CultureInfo.InvariantCulture), mainItem);
                        FillVertexValue(vertex, vertexIndex, j, e, mainItem);
                    }
                }
            }

            // One AddRange call instead of one Add per row.
            itemsListView.Items.AddRange(_items.ToArray());

            // A width of -2 makes the last column fill the remaining width of the list view.
            if (itemsListView.Columns.Count > 0)
                itemsListView.Columns[itemsListView.Columns.Count - 1].Width = -2;

            totalRowLabel.Text = "Total rows: " + itemsListView.Items.Count.ToString(CultureInfo.InvariantCulture);
        }

        private void FillVertexValue(Point3D vertex, int vertexIndex, int localIndex, object baseObject, ListViewItem mainItem = null)
        {
            // With reactions on, a node whose Reactions is null returns before any AddItem call,
            // so it gets no row at all. This option is only enabled in node view, so baseObject is
            // a vertex here.
            if (nodeReactionsCheckBox.Checked)
            {
                switch (_elementsType)
                {
                    case FemElementsType.Beam2D:
                    case FemElementsType.Beam3D:
                        NodeBeam nb = (NodeBeam)baseObject;
                        if (nb.Reactions == null) return;
                        break;
                    case FemElementsType.Element2D:
                    case FemElementsType.Element3D:
                        Node node2D = (Node)baseObject;
                        if (node2D.Reactions == null) return;
                        break;
                    default:
                        return;
                }
            }

            // In node view no row exists yet, so Node starts a new row. In element view Node is
            // appended to the row that Element or Material started.
            ListViewItem nodeItem = mainItem;
            if (nodeItem == null)
                nodeItem = AddItem("Node", vertexIndex.ToString(CultureInfo.InvariantCulture));
            else
                AddItem("Node", vertexIndex.ToString(CultureInfo.InvariantCulture), nodeItem);

            // Coordinates come from the vertex position, not from the result object.
            if (nodeCoordCheckBox.Checked)
            {
                AddItem("X", vertex.X.ToString(CultureInfo.InvariantCulture), nodeItem);
                AddItem("Y", vertex.Y.ToString(CultureInfo.InvariantCulture), nodeItem);
                AddItem("Z", vertex.Z.ToString(CultureInfo.InvariantCulture), nodeItem);
            }

            if (nodeRadioBtn.Checked)
            {
                switch (_elementsType)
                {
                    case FemElementsType.Beam2D:
                    case FemElementsType.Beam3D:

                        #region Beam
                        // Beam rows show displacements first. Uz is added only for Beam3D.
                        NodeBeam nb = (NodeBeam)baseObject;
                        AddItem("Ux", nb.Ux.ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Uy", nb.Uy.ToString(CultureInfo.InvariantCulture), nodeItem);
                        if (_elementsType == FemElementsType.Beam3D)
                            AddItem("Uz", nb.Uz.ToString(CultureInfo.InvariantCulture), nodeItem);

                        if (nodeReactionsCheckBox.Checked)
                        {
                            // Reactions layout: 0 and 1 are forces in X and Y. For Beam3D, 2 is
                            // force Z and 3 to 5 are moments about X, Y and Z. For Beam2D, index 2
                            // is the moment about Z.
                            AddItem("Reaction X", nb.Reactions[0].ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("Reaction Y", nb.Reactions[1].ToString(CultureInfo.InvariantCulture), nodeItem);

                            if (_elementsType == FemElementsType.Beam3D)
                            {
                                AddItem("Reaction Z", nb.Reactions[2].ToString(CultureInfo.InvariantCulture), nodeItem);
                                AddItem("Moment about X", nb.Reactions[3].ToString(CultureInfo.InvariantCulture), nodeItem);
                                AddItem("Moment about Y", nb.Reactions[4].ToString(CultureInfo.InvariantCulture), nodeItem);
                                AddItem("Moment about Z", nb.Reactions[5].ToString(CultureInfo.InvariantCulture), nodeItem);
                            }
                            else
                            {
                                AddItem("Moment about Z", nb.Reactions[2].ToString(CultureInfo.InvariantCulture), nodeItem);
                            }
                        }
                        else
                        {
                            // Without reactions, beam rows show U and then rotations: Rx and Ry
                            // only for Beam3D, and Rz for both.
                            AddItem("U", nb.U.ToString(CultureInfo.InvariantCulture), nodeItem);
                            if (_elementsType == FemElementsType.Beam3D)
                            {
                                AddItem("Rx", nb.Rx.ToString(CultureInfo.InvariantCulture), nodeItem);
                                AddItem("Ry", nb.Ry.ToString(CultureInfo.InvariantCulture), nodeItem);
                            }
                            AddItem("Rz", nb.Rz.ToString(CultureInfo.InvariantCulture), nodeItem);
                        }
                        #endregion
                        break;

                    case FemElementsType.Element2D:
                    case FemElementsType.Element3D:

                        #region 2D - 3DElement

                        // Uz, Reaction Z, Z stress, YZ and XZ shear and the minimum principal are
                        // added only for Element3D.
                        Node node = (Node)baseObject;
                        AddItem("Ux", node.Ux.ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Uy", node.Uy.ToString(CultureInfo.InvariantCulture), nodeItem);
                        if (_elementsType == FemElementsType.Element3D)
                            AddItem("Uz", node.Uz.ToString(CultureInfo.InvariantCulture), nodeItem);

                        // Solid-element reactions list only forces, with no moments.
                        if (nodeReactionsCheckBox.Checked)
                        {
                            AddItem("Reaction X", node.Reactions[0].ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("Reaction Y", node.Reactions[1].ToString(CultureInfo.InvariantCulture), nodeItem);
                            if (_elementsType == FemElementsType.Element3D)
                                AddItem("Reaction Z", node.Reactions[2].ToString(CultureInfo.InvariantCulture), nodeItem);
                        }
                        else
                        {

                            // Stress, principal, Von Mises and Tresca values here are the node's
                            // own results, not computed in this method.
                            AddItem("U", node.U.ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("X stress", node.Sx.ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("Y stress", node.Sy.ToString(CultureInfo.InvariantCulture), nodeItem);
                            if (_elementsType == FemElementsType.Element3D)
                                AddItem("Z stress", node.Sz.ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("XY shear", node.Txy.ToString(CultureInfo.InvariantCulture), nodeItem);
                            if (_elementsType == FemElementsType.Element3D)
                            {
                                AddItem("YZ shear", node.Tyz.ToString(CultureInfo.InvariantCulture), nodeItem);
                                AddItem("XZ shear", node.Txz.ToString(CultureInfo.InvariantCulture), nodeItem);
                            }
                            AddItem("Maximum Principal", node.P1.ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("Intermediate Principal", node.P2.ToString(CultureInfo.InvariantCulture), nodeItem);
                            if (_elementsType == FemElementsType.Element3D)
                                AddItem("Minimum Principal", node.P3.ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("Von mises", node.VonMises.ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("Tresca", node.Tresca.ToString(CultureInfo.InvariantCulture), nodeItem);
                        }
                        #endregion 

                        break;

                    default:
                        return;
                }
            }
            else
            {
                switch (_elementsType)
                {
                    // Element view reads per-node result arrays of the element at localIndex.
                    case FemElementsType.Beam2D:
                        #region Beam2D
                        Beam2D be2 = (Beam2D)baseObject;
                        AddItem("Axial Force", be2.AxialForce[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Shear Force V", be2.ShearForce[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Bending Moment W", be2.BendingMoment[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        #endregion
                        break;
                    case FemElementsType.Beam3D:

                        #region Beam3D
                        Beam be = (Beam)baseObject;
                        AddItem("Axial Force", be.AxialForce[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Shear Force V", be.ShearForceV[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Shear Force W", be.ShearForceW[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        // TorsionMoment is a single value, not indexed by node, so every row of
                        // the same element shows the same number.
                        AddItem("Torsion Moment", be.TorsionMoment.ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Bending Moment V", be.BendingMomentV[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Bending Moment W", be.BendingMomentW[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Twist Angle", be.TwistAngle[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        #endregion
                        break;
                    case FemElementsType.Element2D:
                    case FemElementsType.Element3D:

                        #region 2D - 3D Element

                        // Stress columns are ordered X, Y, Z, XY, YZ, XZ. For Element2D the Z, YZ
                        // and XZ columns (2, 4, 5) are skipped, while XY is still read from column
                        // 3. Principals columns are max, intermediate and min.
                        Element fe = (Element)baseObject;

                        AddItem("X stress", fe.Stress[localIndex, 0].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Y stress", fe.Stress[localIndex, 1].ToString(CultureInfo.InvariantCulture), nodeItem);
                        if (_elementsType == FemElementsType.Element3D)
                            AddItem("Z stress", fe.Stress[localIndex, 2].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("XY shear", fe.Stress[localIndex, 3].ToString(CultureInfo.InvariantCulture), nodeItem);
                        if (_elementsType == FemElementsType.Element3D)
                        {
                            AddItem("YZ shear", fe.Stress[localIndex, 4].ToString(CultureInfo.InvariantCulture), nodeItem);
                            AddItem("XZ shear", fe.Stress[localIndex, 5].ToString(CultureInfo.InvariantCulture), nodeItem);
                        }
                        AddItem("Maximum Principal", fe.Principals[localIndex, 0].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Intermediate Principal", fe.Principals[localIndex, 1].ToString(CultureInfo.InvariantCulture), nodeItem);
                        if (_elementsType == FemElementsType.Element3D)
                            AddItem("Minimum Principal", fe.Principals[localIndex, 2].ToString(CultureInfo.InvariantCulture), nodeItem);
                        AddItem("Von mises", fe.VonMises[localIndex].ToString(CultureInfo.InvariantCulture), nodeItem);
                        // Tresca is computed here from the first and third principal values at
                        // this element node rather than read from the element.
                        double tresca = fe.Principals[localIndex, 0] - fe.Principals[localIndex, 2];
                        AddItem("Tresca", tresca.ToString(CultureInfo.InvariantCulture), nodeItem);

                        #endregion

                        break;

                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// The caption is used as both key and header text, so ContainsKey stops duplicates. Column
        /// order is the order in which captions are first seen.
        /// </summary>
        private void AddColumn(string caption)
        {
            if (!itemsListView.Columns.ContainsKey(caption))
                itemsListView.Columns.Add(caption, caption, 100, HorizontalAlignment.Left, 0);
        }

        /// <summary>
        /// A null mainItem starts a new row with value as its first cell and registers it in
        /// _items. Otherwise value is appended as the next sub-item. Cells line up with columns by
        /// position, not by caption, so every row must add its cells in the same order in which the
        /// columns were first created.
        /// </summary>
        private ListViewItem AddItem(string columnCaption, string value, ListViewItem mainItem = null)
        {
            AddColumn(columnCaption);

            if (mainItem == null)
            {
                // Image index 0 is given to every row.
                mainItem = new ListViewItem(value, 0);
                _items.Add(mainItem);
            }
            else
            {
                mainItem.SubItems.Add(value);
            }

            return mainItem;
        }

        /// <summary>
        /// Keeps the options consistent. Material is usable only in element view and reactions only
        /// in node view, and a disabled box is also unchecked so a hidden option cannot affect the
        /// next fill. The handler is attached to nodeRadioBtn only, which also fires when
        /// elementRadioBtn is picked because both share viewTypePanel. It does not refill the list.
        /// </summary>
        private void viewType_CheckedChanged(object sender, EventArgs e)
        {
            bool enableMaterialCheckBox = !nodeRadioBtn.Checked;
            materialCheckBox.Enabled = enableMaterialCheckBox;
            if (!enableMaterialCheckBox)
                materialCheckBox.Checked = false;

            nodeReactionsCheckBox.Enabled = nodeRadioBtn.Checked;
            if (!nodeReactionsCheckBox.Enabled)
                nodeReactionsCheckBox.Checked = false;
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            // Only a null mesh is guarded. With an unrecognised element type, rows still get Node
            // and coordinate cells but no result cells.
            if (_femMesh == null) return;
            FillListView();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void csvButton_Click(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Choose file to save to",
                FileName = "",
                Filter = "CSV (*.csv)|*.csv",
                FilterIndex = 0,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Headers are taken in the Columns collection order. Dragging columns changes only
                // their display order, so the file keeps the order in which they were created.
                string[] columnHeaders = itemsListView.Columns.OfType<ColumnHeader>()
                                                              .Select(header => header.Text.Trim())
                                                              .ToArray();
                // Rows are written in the list view's current item order, so sorting affects the
                // file. Each row's first cell is sub-item zero, so it lines up with the first
                // header.
                string[][] data = itemsListView.Items.OfType<ListViewItem>()
                                                     .Select(lvi => lvi.SubItems.OfType<ListViewItem.ListViewSubItem>()
                                                                               .Select(si => si.Text).ToArray())
                                                     .ToArray();

                using (Stream str = File.Open(saveFileDialog.FileName, FileMode.Create, FileAccess.Write))
                {
                    // Cells are joined with commas exactly as shown, with no quoting.
                    var writer = new StreamWriter(str, Encoding.ASCII);
                    writer.WriteLine(string.Join(",", columnHeaders));
                    foreach (string[] values in data)
                    {
                        writer.WriteLine(string.Join(",", values));
                    }
                    // Closing the writer flushes the buffered text and closes the underlying
                    // stream. The using block then disposes the stream again.
                    writer.Close();
                }

                MessageBox.Show("Export Complete!");
            }
        }

        /// <summary>
        /// None covers a null mesh and any first element that matches none of the checked types.
        /// </summary>
        public enum FemElementsType { None, Beam2D, Beam3D, Element2D, Element3D }
    }
}
