/*
 * Round-trips example.ifc and other data files through vdIFCComponent.Save and vdIFCComponent.Open
 * and compares what comes back. Tree flattens the spatial tree, the products and their property
 * sets into lines, so two documents compare with one list equality. AssertSameGeometry matches
 * every product's bounding box by global id to three decimals. Save writes each call into a fresh
 * temporary file with the chosen IFC version. Several tests also search the written STEP text with
 * regular expressions for entity names and the references between entities.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using vdIFC;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace vdTests
{
    /// <summary>Saving an IFC document as IFC4 and IFC2x3 through vdIFCComponent.Save, read back with vdIFCComponent.Open.</summary>
    public class SaveTests
    {
        /// <summary>
        /// Global id of the wall in example.ifc, used for lookups in the read-back documents and
        /// for the opening relation.
        /// </summary>
        const string WallId = "1Wl0Aa1Bb2Cc3Dd4Ee5Ff6";

        static vdIFCDocument OpenExample() => IfcTestHelpers.Open(IfcTestHelpers.Data("example.ifc"));

        /// <summary>Saves through the component into a new temporary file; returns its path.</summary>
        static string Save(vdIFCDocument ifc, IFCVersionEnum version)
        {
            string path = IfcTestHelpers.TempFile(".ifc");
            // Save answers a bool; asserting it fails the test at once instead of leaving an empty
            // or missing file to be read.
            Assert.True(vdIFCComponent.Save(ifc, path, new vdIFCExportProperties() { IFCVersion = version }));
            return path;
        }

        /// <summary>
        /// Single fails when the global id is missing or appears more than once, so a product lost
        /// or duplicated by a save shows up here.
        /// </summary>
        static vdIFCProduct Product(vdIFCDocument ifc, string globalid) => IfcTestHelpers.Products(ifc).Single(p => p.IFCGlobalId == globalid);

        /// <summary>
        /// Doubles use "R" in the invariant culture so the text keeps enough digits to round-trip
        /// and a tiny change after saving still shows; other values use invariant Convert.ToString.
        /// </summary>
        static string Text(object value) => value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Fields are joined with "|"; the GPS location is left out here and compared for sites as
        /// latitude and longitude.
        /// </summary>
        static string Address(vdAddress a) => string.Join("|", a.InternalLocation, string.Join(";", a.AddressLines.Cast<string>()), a.PostalBox, a.Town, a.Region, a.PostalCode, a.Country);

        static IEnumerable<string> Properties(string owner, vdIFCPropertiesGroup groups)
        {
            foreach (vdIFCProperties group in groups)
                foreach (vdXProperty prop in group.Properties)
                    yield return owner + " " + group.Name + "." + prop.Name + "=" + Text(prop.PropValue) + " " + (prop as vdXPropertyIFCQuantity)?.UnitType;
        }

        /// <summary>The tree as lines: names, long names, descriptions, global ids, addresses and property sets.</summary>
        static List<string> Tree(vdIFCDocument ifc)
        {
            vdIFCProject project = ifc.Project;
            // The first line holds the project's name, long name, description, global id and
            // ifc.LUnits, followed by one line per unit.
            List<string> lines = new List<string> { string.Join("|", project.Name, project.LongName, project.Description, project.IFCGlobalId, ifc.LUnits) };
            lines.AddRange(project.Units.Cast<vdIFCUnit>().Select(u => "unit " + u));
            lines.AddRange(Properties("project", project.PropertiesGroup));
            foreach (vdIFCSite site in project.Sites)
            {
                lines.Add(string.Join("|", "site", site.Name, site.LongName, site.Description, site.IFCGlobalId, Address(site.Address), Text(site.Address.GPSLocation.Latitude), Text(site.Address.GPSLocation.Longitude)));
                lines.AddRange(Properties(site.Name, site.PropertiesGroup));
                foreach (vdIFCBuilding building in site.Buildings)
                {
                    lines.Add(string.Join("|", "building", building.Name, building.LongName, building.Description, building.IFCGlobalId, Address(building.Address)));
                    lines.AddRange(Properties(building.Name, building.PropertiesGroup));
                    foreach (vdIFCBuildingStorey storey in building.BuildingStoreys)
                    {
                        lines.Add(string.Join("|", "storey", storey.Name, storey.LongName, storey.Description, storey.IFCGlobalId));
                        lines.AddRange(Properties(storey.Name, storey.PropertiesGroup));
                    }
                }
            }
            // Products come after the spatial tree, each with the type name of its owner's owner,
            // so a product that comes back in another kind of container gives a different line.
            foreach (vdIFCProduct p in IfcTestHelpers.Products(ifc))
            {
                lines.Add(string.Join("|", p.IFCType, p.Name, p.Description, p.IFCGlobalId, p.Owner?.Owner?.GetType().Name));
                lines.AddRange(Properties(p.Name, p.PropertiesGroup));
            }
            return lines;
        }

        static void AssertSameBox(Box expected, Box actual)
        {
            // An empty expected box is rejected, so every source product must have real geometry
            // for the comparison to mean anything.
            Assert.False(expected.IsEmpty);
            foreach (var pair in new[] { Tuple.Create(expected.Min, actual.Min), Tuple.Create(expected.Max, actual.Max) })
            {
                // Precision 3 compares each coordinate rounded to three decimal places.
                Assert.Equal(pair.Item1.x, pair.Item2.x, 3);
                Assert.Equal(pair.Item1.y, pair.Item2.y, 3);
                Assert.Equal(pair.Item1.z, pair.Item2.z, 3);
            }
        }

        /// <summary>Every product of the source comes back with the same bounding box.</summary>
        static void AssertSameGeometry(vdIFCDocument source, vdIFCDocument back)
        {
            foreach (vdIFCProduct p in IfcTestHelpers.Products(source))
                AssertSameBox(p.BoundingBox, Product(back, p.IFCGlobalId).BoundingBox);
        }

        [Fact]
        public void SaveAsIfc4AndReopenGivesTheSameModel()
        {
            vdIFCDocument ifc = OpenExample();
            // The true north (-0.6, 0.8, 0) has length 1 (0.36 + 0.64 = 1) and is checked
            // component by component after reopening.
            ifc.Project.TrueNorth = new Vector(-0.6, 0.8, 0);
            // A probe set on the wall holds a float and an unsigned 32-bit value; the text must
            // show 1.5 as IFCREAL and 3000000000, above int's maximum of 2147483647, as an
            // IFCLABEL string.
            vdIFCProperties probe = Product(ifc, WallId).PropertiesGroup.Add("Pset_Probe");
            probe.Properties.Add("AFloat", 1.5f);
            probe.Properties.Add("AUint", 3000000000u);
            string path = Save(ifc, IFCVersionEnum.IFC4);
            // A successful save points the document's IFCFileName at the new file.
            Assert.Equal(path, ifc.IFCFileName);
            string text = File.ReadAllText(path);
            Assert.Contains("FILE_SCHEMA(('IFC4'));", text);
            // In IFC4, meshes must come out as triangulated face sets, with no faceted breps at
            // all.
            Assert.Contains("IFCTRIANGULATEDFACESET(", text);
            Assert.DoesNotContain("IFCFACETEDBREP(", text);
            // The pattern allows any arguments before 'W1' but excludes ';', so the match stays
            // inside one IFCWALL entity.
            Assert.Matches(@"=IFCWALL\([^;]*,'W1',", text);
            Assert.Contains("IFCPROPERTYSINGLEVALUE('AFloat',$,IFCREAL(1.5),$)", text);
            Assert.Contains("IFCPROPERTYSINGLEVALUE('AUint',$,IFCLABEL('3000000000'),$)", text);

            vdIFCDocument back = IfcTestHelpers.Open(path);
            Assert.Equal("IFC4", back.FILE_SCHEMA);
            // List equality compares names, ids, addresses, units and property values line by
            // line, in the same order.
            Assert.Equal(Tree(ifc), Tree(back));
            // NetVolume=2.622 with VOLUMEUNIT shows that a quantity keeps both its value and its
            // unit type through the round trip.
            Assert.Contains("Wall 1 Qto_WallBaseQuantities.NetVolume=2.622 VOLUMEUNIT", Tree(back));
            Assert.Equal(-0.6, back.Project.TrueNorth.x, 9);
            Assert.Equal(0.8, back.Project.TrueNorth.y, 9);
            Assert.Equal(0.0, back.Project.TrueNorth.z, 9);
            AssertSameGeometry(ifc, back);
        }

        [Fact]
        public void SaveAsIfc2x3WritesFacetedBreps()
        {
            vdIFCDocument ifc = OpenExample();
            // IFCVersionEnum.IFC3 writes the IFC2X3 schema, which has no triangulated face set or
            // 3D point list, so meshes must go out as faceted breps.
            string path = Save(ifc, IFCVersionEnum.IFC3);
            string text = File.ReadAllText(path);
            Assert.Contains("FILE_SCHEMA(('IFC2X3'));", text);
            Assert.Contains("IFCFACETEDBREP(", text);
            Assert.DoesNotContain("IFCTRIANGULATEDFACESET(", text);
            Assert.DoesNotContain("IFCCARTESIANPOINTLIST3D(", text);
            vdIFCDocument back = IfcTestHelpers.Open(path);
            Assert.Equal("IFC2X3", back.FILE_SCHEMA);
            AssertSameGeometry(ifc, back);
        }

        /// <summary>
        /// Products built in code: a known IFCType (found whatever its case) is written as that
        /// class; an unknown one, or a class that is no product, becomes a proxy under a storey and
        /// a virtual element under a site.
        /// </summary>
        [Fact]
        public void ProductsBuiltInCodeAreWrittenAsTheirClassOrStandIns()
        {
            vdIFCDocument ifc = OpenExample();
            vdDocument doc = ifc.Document;
            vdIFCBuildingStorey storey = ifc.Project.Site.Buildings[0].BuildingStoreys[0];
            // Each product wraps a 400 x 300 x 2500 box placed at y 1000, with x 6000, 7000, 8000
            // or 9000, so the four lie apart and have distinct boxes.
            Func<string, vdIFCProduct.IfcElementTypeName, double, vdIFCProduct> make = (name, type, x) =>
            {
                vdPolyface box = new vdPolyface(doc);
                box.CreateBox(new gPoint(x, 1000, 0), 400, 300, 2500, 0.5);
                return new vdIFCProduct(doc, name, "built in code", type, box);
            };
            vdIFCProduct column = make("Column 1", vdIFCProduct.IfcElementTypeName.IfcColumn, 6000);
            // IFCType is set in upper case to check that the writer matches it regardless of case;
            // it reads back as "IfcColumn".
            column.IFCType = "IFCCOLUMN";
            vdIFCProduct unknown = make("Thing 1", vdIFCProduct.IfcElementTypeName.Default, 7000);
            vdIFCProduct notproduct = make("Thing 2", vdIFCProduct.IfcElementTypeName.Default, 8000);
            // IfcPropertySet is an IFC class but not a product, so it must go out as a proxy, like
            // an unknown type.
            notproduct.IFCType = "IfcPropertySet";
            vdIFCProduct onsite = make("Thing 3", vdIFCProduct.IfcElementTypeName.Default, 9000);
            // Add answers true when the product is taken; all four must be accepted before saving.
            Assert.True(storey.Products.Add(column) && storey.Products.Add(unknown) && storey.Products.Add(notproduct));
            Assert.True(ifc.Project.Site.Products.Add(onsite));

            string path = Save(ifc, IFCVersionEnum.IFC4);
            string text = File.ReadAllText(path);
            // Each entity is matched by its class name followed by the product's global id as the
            // first argument.
            Assert.Contains("IFCCOLUMN('" + column.IFCGlobalId + "'", text);
            Assert.Contains("IFCBUILDINGELEMENTPROXY('" + unknown.IFCGlobalId + "'", text);
            Assert.Contains("IFCBUILDINGELEMENTPROXY('" + notproduct.IFCGlobalId + "'", text);
            Assert.Contains("IFCVIRTUALELEMENT('" + onsite.IFCGlobalId + "'", text);

            vdIFCDocument back = IfcTestHelpers.Open(path);
            vdIFCProducts backstorey = back.Project.Site.Buildings[0].BuildingStoreys[0].Products;
            foreach (var expected in new[] { Tuple.Create(column, "IfcColumn", backstorey), Tuple.Create(unknown, "IfcBuildingElementProxy", backstorey),
                Tuple.Create(notproduct, "IfcBuildingElementProxy", backstorey), Tuple.Create(onsite, "IfcVirtualElement", back.Project.Site.Products) })
            {
                vdIFCProduct p = Product(back, expected.Item1.IFCGlobalId);
                Assert.Equal(expected.Item2, p.IFCType);
                // Same checks that each product comes back owned by the collection it was added
                // to: the storey's products for three of them and the site's products for the
                // fourth.
                Assert.Same(expected.Item3, p.Owner);
            }
            AssertSameGeometry(ifc, back);
        }

        /// <summary>
        /// The wall and its door are written as an opening in the wall filled by the door, whichever
        /// of the two is written first (the storey lists the wall first, then a copy lists the door first), also on a
        /// second save of the same document.
        /// </summary>
        [Fact]
        public void WallAndDoorAreWrittenAsOpeningFilledByTheDoor()
        {
            // The two lists differ only in the order of their first two references; each one
            // replaces the list in a temporary copy of example.ifc's text.
            foreach (string order in new[] { "(#67,#88,#99)", "(#88,#67,#99)" })
            {
                string source = IfcTestHelpers.TempFile(".ifc");
                File.WriteAllText(source, File.ReadAllText(IfcTestHelpers.Data("example.ifc")).Replace("(#67,#88,#99)", order));
                vdIFCDocument opened = IfcTestHelpers.Open(source);
                // The file from this first save is not checked; only the file from the second save
                // of the same document is.
                Save(opened, IFCVersionEnum.IFC4);
                // The second save of the same document must not relate elements of the first.
                string path = Save(opened, IFCVersionEnum.IFC4);
                string text = File.ReadAllText(path);
                // Maps a global id to the STEP number of the entity that carries it as its first
                // argument, so a line starting "#12=IFCWALL('<id>'" gives "12".
                Func<string, string> id = gid => Regex.Match(text, @"#(\d+)=IFC[A-Z]+\('" + gid + "'").Groups[1].Value;
                Assert.Single(Regex.Matches(text, @"=IFCOPENINGELEMENT\("));
                // The voids relation must end with the wall and then the opening, and the fills
                // relation with that same opening and then the door; the captured numbers are
                // compared across the two.
                Match voids = Assert.Single(Regex.Matches(text, @"=IFCRELVOIDSELEMENT\([^;]*,#(\d+),#(\d+)\);").Cast<Match>());
                Assert.Equal(id(WallId), voids.Groups[1].Value);
                Match fills = Assert.Single(Regex.Matches(text, @"=IFCRELFILLSELEMENT\([^;]*,#(\d+),#(\d+)\);").Cast<Match>());
                Assert.Equal(voids.Groups[2].Value, fills.Groups[1].Value);
                Assert.Equal(id("0Dr0Ss1Tt2Uu3Vv4Ww5Xx6"), fills.Groups[2].Value);

                // Read back, the wall must have exactly one connection, and it must be the door.
                vdIFCProduct door = Assert.Single(Product(IfcTestHelpers.Open(path), WallId).Connections.Cast<vdIFCProduct>());
                Assert.Equal("Door 1", door.Name);
            }
        }

        /// <summary>Two inserts of one block (a map read from a file) give one representation map and two mapped items.</summary>
        [Fact]
        public void BlockInsertsAreWrittenAsOneRepresentationMap()
        {
            vdIFCDocument ifc = IfcTestHelpers.Open(IfcTestHelpers.Data("save_mapped.ifc"));
            string path = Save(ifc, IFCVersionEnum.IFC4);
            string text = File.ReadAllText(path);
            // Single fails if the shared block is written as more than one map; each insert adds
            // its own mapped item.
            Assert.Single(Regex.Matches(text, @"=IFCREPRESENTATIONMAP\("));
            Assert.Equal(2, Regex.Matches(text, @"=IFCMAPPEDITEM\(").Count);
            vdIFCDocument back = IfcTestHelpers.Open(path);
            vdInsert[] inserts = IfcTestHelpers.Products(back).Select(p => Assert.IsType<vdInsert>(Assert.Single(p.Entities.Cast<vdFigure>()))).ToArray();
            Assert.Equal(2, inserts.Length);
            // Reading back must give both inserts the same block object, not two copies.
            Assert.Same(inserts[0].Block, inserts[1].Block);
            AssertSameGeometry(ifc, back);
        }

        /// <summary>IFC4 embeds texture images as blob textures whose raster code is a STEP binary that reads back.</summary>
        [Fact]
        public void TexturesAreEmbeddedAsBinaryBlobs()
        {
            string path = Save(IfcTestHelpers.Open(IfcTestHelpers.Data("rep_styles.ifc")), IFCVersionEnum.IFC4);
            // Exactly two blob textures must be 'JPG' with a hex string starting "0", the STEP
            // binary's count of unused leading bits; read back, the pixel and blob textures keep
            // their 2 x 1 and 3 x 2 sizes.
            Assert.Equal(2, Regex.Matches(File.ReadAllText(path), @"=IFCBLOBTEXTURE\([^;]*,'JPG',""0[0-9A-F]+""\);").Count);
            vdFigure[] figures = IfcTestHelpers.Products(IfcTestHelpers.Open(path)).Single(p => p.Name == "Styled").Entities.Cast<vdFigure>().ToArray();
            Assert.Equal(new Size(2, 1), new Size(figures[2].PenColor.MaterialImage.ImageBind.Width, figures[2].PenColor.MaterialImage.ImageBind.Height));
            Assert.Equal(new Size(3, 2), new Size(figures[3].PenColor.MaterialImage.ImageBind.Width, figures[3].PenColor.MaterialImage.ImageBind.Height));
        }

        /// <summary>Without a licence the file holds the evaluation element; reading it back skips it.</summary>
        [Fact]
        public void EvaluationElementIsWrittenAndSkippedOnReading()
        {
            vdIFCDocument ifc = OpenExample();
            string path = Save(ifc, IFCVersionEnum.IFC4);
            // The written element has unset ($) fields apart from its id and references, and is
            // named 'vdifceval'.
            Assert.Matches(@"=IFCVIRTUALELEMENT\('[^']+',#\d+,\$,\$,\$,\$,#\d+,'vdifceval'\);", File.ReadAllText(path));
            List<string> errors = new List<string>();
            vdIFCDocument back = IfcTestHelpers.Open(path, errors);
            // Skipping it leaves the site count unchanged, adds no product and reports no error.
            Assert.Equal(ifc.Project.Sites.Count, back.Project.Sites.Count);
            Assert.DoesNotContain(IfcTestHelpers.Products(back), p => p.IFCType == "IfcVirtualElement");
            Assert.Empty(errors);

            // Its text runs about twice the model's diagonal, whatever the model's size.
            File.WriteAllText(path, File.ReadAllText(path).Replace("'vdifceval'", "'probe'"));
            // With its name changed to 'probe', the element is read as an ordinary virtual
            // element, so its box can be measured.
            Box eval = IfcTestHelpers.Products(IfcTestHelpers.Open(path)).Single(p => p.IFCType == "IfcVirtualElement").BoundingBox;
            double diagonal = gPoint.Distance3D(ifc.BoundingBox.Min, ifc.BoundingBox.Max);
            // The ratio of the element's diagonal to the model's, between 1.5 and 2.5, keeps the
            // check independent of the model's size.
            Assert.InRange(gPoint.Distance3D(eval.Min, eval.Max) / diagonal, 1.5, 2.5);
        }

        [Fact]
        public void FailedWriteAnswersFalseAndKeepsTheFileName()
        {
            vdIFCDocument ifc = OpenExample();
            string before = ifc.IFCFileName;
            // The parent is a temporary path that is never created, so writing out.ifc inside it
            // fails.
            string path = Path.Combine(IfcTestHelpers.TempFile(""), "out.ifc");
            Assert.False(vdIFCComponent.Save(ifc, path, new vdIFCExportProperties()));
            // A failed save must leave IFCFileName as it was and create no file.
            Assert.Equal(before, ifc.IFCFileName);
            Assert.False(File.Exists(path));
        }
    }
}
