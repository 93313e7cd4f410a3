/*
 * Checks two ways an IFC document survives in host formats. One test writes it as a native
 * drawing, both through vdIFCComponent.Save and through ToVDFStreamData, and walks the nested
 * block inserts from the project down to the wall. The other saves the host drawing that holds the
 * IFC document, reopens it, and compares text dumps of the tree from before and after. Reopen
 * gives each file a fresh host document, and the shared global ids pick out the wall, door and
 * slab of example.ifc.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using vdIFC;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace vdTests
{
    /// <summary>An IFC document saved as a native drawing, and kept in a host drawing that is saved and reopened.</summary>
    public class NativeTests
    {
        /// <summary>
        /// Global ids of three products in example.ifc; both tests look these products up with
        /// GetObjectFromGlobalId or search block names for them.
        /// </summary>
        const string WallId = "1Wl0Aa1Bb2Cc3Dd4Ee5Ff6", DoorId = "0Dr0Ss1Tt2Uu3Vv4Ww5Xx6", SlabId = "2Sb0Ee1Ff2Gg3Hh4Ii5Jj6";

        static vdDocument Reopen(string path)
        {
            vdDocument document = IfcTestHelpers.NewDocument();
            // Open answers false on failure; asserting it stops the test here rather than at a
            // later lookup in an empty model.
            Assert.True(document.Open(path));
            return document;
        }

        /// <summary>The block of the only insert among entities whose block name holds part.</summary>
        static vdBlock Inserted(vdEntities entities, string part)
        {
            // Single throws when no insert, or more than one insert, has a matching block name, so
            // each lookup also checks that the name is unique at that level.
            return entities.Cast<vdFigure>().OfType<vdInsert>().Select(i => i.Block).Single(b => b.Name.Contains(part));
        }

        [Fact]
        public void NativeDrawingNestsTheVisibleTreeInBlocks()
        {
            // The slab is then hidden and the door marked deleted; the assertions below expect
            // neither to leave a block behind and the storey block to hold only the wall.
            vdIFCDocument ifc = IfcTestHelpers.Open(IfcTestHelpers.Data("example.ifc"));
            ((vdIFCProduct)ifc.GetObjectFromGlobalId(SlabId)).Visible = false;
            ((vdIFCProduct)ifc.GetObjectFromGlobalId(DoorId)).Deleted = true;
            string path = IfcTestHelpers.TempFile(".vdml");
            Assert.True(vdIFCComponent.Save(ifc, path, null));

            string streamed = IfcTestHelpers.TempFile(".vdml");
            // The stream data is cast to a byte array and written as a second file, so the
            // streamed form goes through the same assertions as the saved one.
            File.WriteAllBytes(streamed, (byte[])ifc.ToVDFStreamData(true));
            foreach (vdDocument document in new[] { Reopen(path), Reopen(streamed) })
            {
                vdBlock project = Inserted(document.Model.Entities, "IFC_0_Project_Example Project Long Name_Example Project_");
                // Each level is one insert inside the block of the level above: project, then
                // site, building and storey.
                vdBlock storey = Inserted(Inserted(Inserted(project.Entities, "_Site_Example Site_Site_").Entities, "_Building_").Entities, "_BuildingStorey_Ground Floor Level_");
                vdBlock wall = Inserted(storey.Entities, "_IfcWall_Wall 1_Outer wall_" + WallId);
                Assert.Equal(1, storey.Entities.Count);
                Assert.DoesNotContain(document.Blocks.Cast<vdBlock>(), b => b.Name.Contains(SlabId) || b.Name.Contains(DoorId));
                // The wall's extrusion comes as host figures only, with a real extent.
                Assert.NotEmpty(wall.Entities.Cast<vdFigure>());
                Assert.DoesNotContain(wall.Entities.Cast<vdFigure>(), f => f is VectorDraw.Serialize.IvdProxyFigure);
                // An x extent above 1000 drawing units rules out an empty or flat extent for the
                // wall's figures.
                Assert.True(wall.Entities.BoundingBox.Max.x - wall.Entities.BoundingBox.Min.x > 1000);
            }
        }

        /// <summary>The tree with every value a host drawing must keep, one line each.</summary>
        static string Dump(vdIFCDocument ifc)
        {
            // Each object gets one line of values joined with "|", followed by its property sets
            // indented two spaces; comparing two dumps as strings compares every listed value at
            // once.
            StringBuilder s = new StringBuilder();
            vdIFCProject p = ifc.Project;
            // The project line also carries the true north and ifc.LUnits, so a lost unit setting
            // shows up in the comparison.
            s.AppendLine(string.Join("|", p.Name, p.LongName, p.Description, p.Phase, p.ApplicationName, p.OrganizationName, p.PersonName, p.TrueNorth, ifc.LUnits));
            foreach (vdIFCUnit unit in p.Units)
                s.AppendLine(unit.ToString());
            vdIFCRenderProperties r = ifc.RenderProperties;
            // The render properties are dumped so that values set before saving must come back
            // after reopening.
            s.AppendLine(string.Join("|", r.EdgeEffect, r.IFCWindowColor, r.IFCSpaceColor, r.SelectionMode));
            Groups(s, p.PropertiesGroup);
            foreach (vdIFCSite site in p.Sites)
            {
                s.AppendLine(string.Join("|", site.Name, site.IFCGlobalId, site.LongName, site.Description, Address(site.Address)));
                Groups(s, site.PropertiesGroup);
                Products(s, site.Products);
                foreach (vdIFCBuilding building in site.Buildings)
                {
                    s.AppendLine(string.Join("|", building.Name, building.IFCGlobalId, building.LongName, building.Description, Address(building.Address)));
                    Groups(s, building.PropertiesGroup);
                    foreach (vdIFCBuildingStorey storey in building.BuildingStoreys)
                    {
                        s.AppendLine(string.Join("|", storey.Name, storey.IFCGlobalId, storey.LongName, storey.Description));
                        Groups(s, storey.PropertiesGroup);
                        Products(s, storey.Products);
                    }
                }
            }
            return s.ToString();
        }

        static string Address(vdAddress a)
        {
            // Address lines are joined with ";" inside the comma-joined address, so the number and
            // order of lines count too.
            return string.Join(",", a.InternalLocation, string.Join(";", a.AddressLines.Cast<string>()), a.Town, a.Region, a.PostalCode, a.Country, a.GPSLocation);
        }

        static void Groups(StringBuilder s, vdIFCPropertiesGroup group)
        {
            // Quantities are written through their own ToString, and other properties as
            // name=value.
            foreach (vdIFCProperties set in group)
                s.AppendLine("  " + set.Name + ": " + string.Join(", ", set.Cast<vdXProperty>().Select(x => x is vdXPropertyIFCQuantity ? x.ToString() : x.Name + "=" + x.PropValue)));
        }

        static void Products(StringBuilder s, vdIFCProducts products)
        {
            foreach (vdIFCProduct product in products)
            {
                // Each figure is written as its type name and bounding box, so a changed, added or
                // lost figure changes the dump.
                s.AppendLine(string.Join("|", product.IFCType, product.Name, product.IFCGlobalId, product.Description,
                    string.Join(",", product.Entities.Cast<vdFigure>().Select(f => f.GetType().Name + " " + f.BoundingBox.Min + " " + f.BoundingBox.Max))));
                Groups(s, product.PropertiesGroup);
            }
        }

        [Fact]
        public void HostDrawingKeepsTheIfcDocument()
        {
            vdDocument document = IfcTestHelpers.NewDocument();
            // The IFC document is opened into a host document kept here, because that host
            // document is what gets saved and reopened.
            vdIFCDocument ifc = vdIFCComponent.Open(document, IfcTestHelpers.Data("example.ifc"));
            vdIFCRenderProperties r = ifc.RenderProperties;
            // Each render property is set explicitly, and the window colour gets alpha 200, so the
            // dump shows whether they survive the save.
            r.IFCWindowColor = Color.FromArgb(200, 10, 20, 30);
            r.IFCSpaceColor = Color.Empty;
            r.SelectionMode = vdIFCRenderProperties.SelectionFlag.Document;
            r.EdgeEffect = VectorDraw.Render.vdRenderGlobalProperties.EdgeEffectFlag.Default;
            // A revolved figure in the slab: a 100 x 400 rectangle turned half round the y axis.
            vdSectionRevolved revolved = new vdSectionRevolved(document) { Axis = new Vector(0, 1, 0), AxisOrigin = new gPoint(), StartParam = 0, EndParam = 0.5 };
            // The polyline ends on its first point (100,0,0), so the section is a closed rectangle
            // 100 wide and 400 high.
            revolved.Sections = new vdPolyCurves(new[] { new vdCurves(new vdCurve[] { new vdPolyline(document, new gPoints(new[] { new gPoint(100, 0, 0), new gPoint(200, 0, 0), new gPoint(200, 400, 0), new gPoint(100, 400, 0), new gPoint(100, 0, 0) })) }) });
            ((vdIFCProduct)ifc.GetObjectFromGlobalId(SlabId)).Entities.AddItem(revolved);
            string before = Dump(ifc);
            // The dump must already list a vdSectionPath figure and a NetSideArea quantity, so the
            // comparison after reopening covers figures and quantities, not just names.
            Assert.Contains("vdSectionPath", before);
            Assert.Contains("NetSideArea", before);

            string path = IfcTestHelpers.TempFile(".vdml");
            Assert.True(document.SaveAs(path));
            // Single fails if the reopened model holds no vdIFCDocument among its entities or more
            // than one.
            vdIFCDocument reopened = Reopen(path).Model.Entities.Cast<vdFigure>().OfType<vdIFCDocument>().Single();

            // String equality checks every value Dump writes, including the bounding box of the
            // added revolved figure.
            Assert.Equal(before, Dump(reopened));
            vdIFCProduct wall = reopened.GetObjectFromGlobalId(WallId) as vdIFCProduct;
            Assert.Equal("Wall 1", wall.Name);
            // The wall's only connection must be the same object the reopened document returns for
            // the door id, so the link is restored by reference.
            Assert.Same(reopened.GetObjectFromGlobalId(DoorId), Assert.Single(wall.Connections.Cast<vdIFCProduct>()));
            // The reopened storey knows its products: adding one again is refused.
            vdIFCProducts products = reopened.Project.Site.Buildings[0].BuildingStoreys[0].Products;
            // Add answers false for a product the collection already holds, and the count must
            // stay at 3.
            Assert.False(products.Add(wall));
            Assert.Equal(3, products.Count);
        }
    }
}
