/*
 * Exercises the IFC object model through its public API in xUnit facts. Each fact builds its own
 * host document with an IFC document in its model through NewIfc, then uses Storey and Wall to add
 * a storey of unit-box walls. CheckTable runs one shared script of naming, ownership and Active
 * rules against the storey, building and site tables, which it receives as delegates to their
 * members. CallInternal reaches non-public instance methods by reflection, and AssertPoint
 * compares points within 1e-9. The facts cover the global-id registry, properties and units,
 * length-unit conversion, render settings, transforms and bounds, and cloning and MatchProperties.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using GeometryGym.Ifc;
using vdIFC;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Serialize;
using Xunit;

namespace vdTests
{
    /// <summary>
    /// The project tree, global ids, properties, units and geometry of an IFC document edited
    /// through the public API, with the IFC document held in a host document's model.
    /// </summary>
    public class ApiTests
    {
        /// <summary>
        /// Returns the IFC document and gives back the host document through out, because Wall
        /// needs that host so the products share it.
        /// </summary>
        static vdIFCDocument NewIfc(out vdDocument doc)
        {
            doc = IfcTestHelpers.NewDocument();
            vdIFCDocument ifc = new vdIFCDocument();
            ifc.SetUnRegisterDocument(doc);
            doc.Model.Entities.AddItem(ifc);
            return ifc;
        }

        /// <summary>A wall product holding a unit box whose lowest corner is at (x, 0, z).</summary>
        static vdIFCProduct Wall(vdDocument doc, string name, double x, double z)
        {
            vdPolyface box = new vdPolyface(doc);
            // The unit box spans (x, 0, z) to (x+1, 1, z+1); for example, Wall(doc, "P2", 5, -2)
            // fills (5, 0, -2) to (6, 1, -1).
            box.CreateBox(new gPoint(x, 0, z), 1, 1, 1, 0);
            return new vdIFCProduct(doc, name, "d", vdIFCProduct.IfcElementTypeName.IfcWall, box);
        }

        /// <summary>A storey (in a building of the active site) holding the given products.</summary>
        static vdIFCBuildingStorey Storey(vdIFCDocument ifc, params vdIFCProduct[] products)
        {
            // Add(name) returns an existing item whatever its case, so a second call on the same
            // IFC document reaches the same building B and storey S.
            vdIFCBuildingStorey storey = ifc.Project.Site.Buildings.Add("B").BuildingStoreys.Add("S");
            foreach (vdIFCProduct p in products)
                Assert.True(storey.Products.Add(p));
            return storey;
        }

        static object CallInternal(object obj, string method, params object[] args)
        {
            // Only non-public instance methods are searched, and GetMethod returns null for an
            // unknown name, so a misspelt method fails at Invoke.
            return obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(obj, args);
        }

        static void AssertPoint(double x, double y, double z, gPoint p)
        {
            // The message prints the expected and actual coordinates when the points differ by
            // more than the tolerance.
            Assert.True(p.AreEqual(new gPoint(x, y, z), 1e-9), $"({x},{y},{z}) expected, got ({p.x},{p.y},{p.z})");
        }

        /// <summary>
        /// The rules that sites, buildings and storeys share: names are unique without regard to
        /// case, Add(name) gives the existing item, Add(obj) refuses owned items and taken names,
        /// renaming moves the key and is refused for a taken name, RemoveAll releases the items,
        /// and Active follows add-by-name, ignores foreign or deleted items and is never null.
        /// </summary>
        static void CheckTable<T>(Func<string, T> addName, Func<T, bool> addObj, Func<string, T> find, Func<T> active, Action<T> setActive, Action removeAll, Func<int> count)
            where T : vdIFCBaseObject, INamedObject, IvdDeleted, new()
        {
            // The first item added by name also becomes Active, as the next assertion expects.
            T a = addName("Alpha");
            Assert.Same(a, active());
            Assert.Same(a, addName("ALPHA"));
            Assert.Same(a, find("alpha"));
            // The new() constraint lets the script make detached items that have no owner yet.
            T b = new T();
            b.Name = "Beta";
            Assert.True(addObj(b));
            Assert.Same(a, active());
            // b now has an owner, so a second add of the same object is refused.
            Assert.False(addObj(b));
            T c = new T();
            c.Name = "alpha";
            // "alpha" clashes with "Alpha" without regard to case, so the add fails and c stays
            // unowned.
            Assert.False(addObj(c));
            Assert.Null(c.Owner);
            // c belongs to no table, so setting it as Active leaves a in place.
            setActive(c);
            Assert.Same(a, active());
            b.Deleted = true;
            setActive(b);
            Assert.Same(a, active());
            b.Deleted = false;
            setActive(b);
            Assert.Same(b, active());
            // b is active, so the delete is refused: Deleted reads back false and b stays active.
            b.Deleted = true;
            Assert.Same(b, active());
            Assert.False(b.Deleted);

            b.Name = "Gamma";
            Assert.Same(b, find("GAMMA"));
            Assert.Null(find("Beta"));
            // "alpha" is held by a, so this rename is dropped and b keeps "Gamma".
            b.Name = "alpha";
            Assert.Equal("Gamma", b.Name);
            Assert.Same(b, find("Gamma"));
            Assert.Same(a, find("Alpha"));
            // A blank name is replaced by the type name, a space and the global id, for example
            // "vdIFCSite " followed by the site's id, and that text becomes the lookup key.
            b.Name = " ";
            Assert.Equal(typeof(T).Name + " " + ((IIFCGlobalId)b).IFCGlobalId, b.Name);
            Assert.Same(b, find(b.Name));

            removeAll();
            Assert.Equal(0, count());
            Assert.Null(a.Owner);
            Assert.Null(find("Alpha"));
            // Reading Active on the empty table creates a fresh item, which is why the count goes
            // from 0 to 1.
            T fresh = active();
            Assert.Equal(1, count());
            Assert.NotSame(b, fresh);
            a.Name = "Alpha";
            // Adding by object does not move Active, so the fresh item stays active after a is
            // taken back.
            Assert.True(addObj(a));
            Assert.Same(fresh, active());
        }

        [Fact]
        public void SpatialTablesAndProducts_AddFindRenameRemoveAllActive()
        {
            vdIFCDocument ifc = NewIfc(out vdDocument doc);
            vdIFCBuilding building = ifc.Project.Site.Buildings.Add("B");
            vdIFCBuildingStoreys storeys = building.BuildingStoreys;
            // The same Add method group fills both delegates, and the delegate type selects the
            // name or object overload. The tables run from storeys up to sites because each
            // RemoveAll drops the items that the inner tables belong to.
            CheckTable<vdIFCBuildingStorey>(storeys.Add, storeys.Add, storeys.FindName, () => storeys.Active, s => storeys.Active = s, storeys.RemoveAll, () => storeys.Count);
            vdIFCBuildings buildings = ifc.Project.Site.Buildings;
            CheckTable<vdIFCBuilding>(buildings.Add, buildings.Add, buildings.FindName, () => buildings.Active, s => buildings.Active = s, buildings.RemoveAll, () => buildings.Count);
            vdIFCSites sites = ifc.Project.Sites;
            CheckTable<vdIFCSite>(sites.Add, sites.Add, sites.FindName, () => sites.Active, s => sites.Active = s, sites.RemoveAll, () => sites.Count);

            // Products: one entry per object, owner and IFC document set on add, released by RemoveAll.
            vdIFCProducts products = Storey(ifc).Products;
            vdIFCProduct p = Wall(doc, "W", 0, 0);
            Assert.True(products.Add(p));
            // A repeated add and a null add are both refused and leave the count at 1.
            Assert.False(products.Add(p));
            Assert.False(products.Add(null));
            Assert.Equal(1, products.Count);
            Assert.Same(products, p.Owner);
            Assert.Same(ifc, p.IFCDocument);
            products.RemoveAll();
            Assert.Equal(0, products.Count);
            Assert.Null(p.Owner);
            Assert.Null(p.IFCDocument);
            // Release also clears the handle to 0, while the product object stays usable for the
            // add below.
            Assert.Equal(0UL, p.Handle.Value);
            // Adding the product to the site's own product table links it to the IFC document
            // again.
            Assert.True(ifc.Project.Site.Products.Add(p));
            Assert.Same(ifc, p.IFCDocument);

            // A storey taken out and added back holds none of its former products and takes them again.
            vdIFCProduct w = Wall(doc, "W2", 0, 0);
            vdIFCBuildingStorey held = Storey(ifc, w);
            vdIFCBuildingStoreys table = ifc.Project.Site.Buildings.FindName("B").BuildingStoreys;
            // RemoveAll releases held, so it can join the table again. The assertions below show
            // that it comes back with no products and that w was let go.
            table.RemoveAll();
            Assert.True(table.Add(held));
            Assert.Equal(0, held.Products.Count);
            Assert.True(held.Products.Add(w));
        }

        [Fact]
        public void GlobalIds_LookUpFirstRegistrationWinsRemovalFrees()
        {
            vdIFCDocument ifc = NewIfc(out vdDocument doc);
            vdIFCProduct p = Wall(doc, "W", 0, 0);
            vdIFCBuildingStorey storey = Storey(ifc, p);
            vdIFCSite site = ifc.Project.Site;
            vdIFCBuilding building = site.Buildings.FindName("B");
            IIFCGlobalId[] items = { ifc.Project, site, building, storey, p };
            foreach (IIFCGlobalId item in items)
            {
                // Twenty-two characters is the length of an IFC GlobalId, and each id must resolve
                // to the object that holds it.
                Assert.Equal(22, item.IFCGlobalId.Length);
                Assert.Same(item, ifc.GetObjectFromGlobalId(item.IFCGlobalId));
            }
            Assert.Null(ifc.GetObjectFromGlobalId("0000000000000000000000"));

            // A copy keeps the id until it joins the document, where the first holder keeps it.
            vdIFCBuilding copy = (vdIFCBuilding)building.Clone();
            Assert.Equal(building.IFCGlobalId, copy.IFCGlobalId);
            copy.Name = "B2";
            // The copy needs a free name to be accepted. Because its id is already registered to
            // building, it gets a new 22-character id on joining, and the first holder keeps the
            // old one.
            Assert.True(site.Buildings.Add(copy));
            Assert.NotEqual(building.IFCGlobalId, copy.IFCGlobalId);
            Assert.Equal(22, copy.IFCGlobalId.Length);
            Assert.Same(building, ifc.GetObjectFromGlobalId(building.IFCGlobalId));
            Assert.Same(copy, ifc.GetObjectFromGlobalId(copy.IFCGlobalId));
            // Nested copies get new ids as well, so p and pcopy each resolve to themselves.
            vdIFCProduct pcopy = copy.BuildingStoreys[0].Products[0];
            Assert.NotEqual(p.IFCGlobalId, pcopy.IFCGlobalId);
            Assert.Same(pcopy, ifc.GetObjectFromGlobalId(pcopy.IFCGlobalId));
            Assert.Same(p, ifc.GetObjectFromGlobalId(p.IFCGlobalId));

            // Removing a product frees its id; adding it back keeps the id.
            string pid = p.IFCGlobalId;
            // RemoveItem is reached through the IvdObjectCollection interface, and removal drops
            // the id from the registry.
            Assert.True(((IvdObjectCollection)storey.Products).RemoveItem(p));
            Assert.Null(ifc.GetObjectFromGlobalId(pid));
            Assert.True(site.Products.Add(p));
            Assert.Equal(pid, p.IFCGlobalId);
            Assert.Same(p, ifc.GetObjectFromGlobalId(pid));

            // Removing the sites frees the ids of everything under them.
            site.Products.RemoveAll();
            Assert.True(storey.Products.Add(p));
            ifc.Project.Sites.RemoveAll();
            foreach (IIFCGlobalId item in new IIFCGlobalId[] { site, building, storey, p, copy, pcopy })
                Assert.Null(ifc.GetObjectFromGlobalId(item.IFCGlobalId));
            // The project sits above the sites, so its id stays registered.
            Assert.Same(ifc.Project, ifc.GetObjectFromGlobalId(ifc.Project.IFCGlobalId));

            // Two storeys of a file with one id: the second gets a fresh id.
            string file = IfcTestHelpers.TempFile(".ifc");
            // Rewrites a copy of the example file so the relation that listed #47 also lists a new
            // building storey record #48. The assertions expect the two storeys to end with
            // distinct 22-character ids, both registered.
            System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(IfcTestHelpers.Data("example.ifc")).Replace(",#45,(#47));", ",#45,(#47,#48));\n#48=IFCBUILDINGSTOREY('3Gj0Er2t8F5z6Tp$Wx4YcT',#5,'Upper Floor',$,$,#46,$,$,.ELEMENT.,3000.);"));
            vdIFCDocument two = IfcTestHelpers.Open(file);
            vdIFCBuildingStoreys both = two.Project.Site.Buildings[0].BuildingStoreys;
            Assert.Equal(2, both.Count);
            Assert.NotEqual(both[0].IFCGlobalId, both[1].IFCGlobalId);
            Assert.Equal(22, both[1].IFCGlobalId.Length);
            Assert.Same(both[0], two.GetObjectFromGlobalId(both[0].IFCGlobalId));
            Assert.Same(both[1], two.GetObjectFromGlobalId(both[1].IFCGlobalId));
        }

        [Fact]
        public void PropertiesQuantitiesAndUnits()
        {
            vdIFCDocument ifc = NewIfc(out vdDocument doc);
            vdIFCProduct p = Wall(doc, "W", 0, 0);
            Storey(ifc, p);
            vdIFCPropertiesGroup group = p.PropertiesGroup;
            vdIFCProperties pset = group.Add("Pset_Wall");
            // Property-set names match without regard to case, so Add by name and FindName return
            // the same set.
            Assert.Same(pset, group.Add("PSET_WALL"));
            Assert.Same(pset, group.FindName("pset_wall"));
            Assert.Same(group, pset.Owner);
            Assert.Same(ifc, pset.IFCDocument);
            vdIFCProperties other = new vdIFCProperties { Name = "pset_wall" };
            // A set whose name is taken is refused and stays unowned, just as in the spatial
            // tables.
            Assert.False(group.Add(other));
            Assert.Null(other.Owner);
            other.Name = "Qto";
            Assert.True(group.Add(other));
            Assert.False(group.Add(other));
            // "QTO" clashes with "Qto" held by other, so the rename is dropped.
            pset.Name = "QTO";
            Assert.Equal("Pset_Wall", pset.Name);
            Assert.Same(other, group.FindName("qto"));
            // An empty name is replaced by "vdIFCProperties " followed by generated text, and the
            // set can be found under that name.
            pset.Name = "";
            Assert.StartsWith("vdIFCProperties ", pset.Name);
            Assert.Same(pset, group.FindName(pset.Name));
            Assert.Equal(2, group.Count);

            // A quantity finds its unit only inside properties attached to an IFC document.
            vdXPropertyIFCQuantity len = new vdXPropertyIFCQuantity("Length", 2.5, UnitTypeEnum.LENGTHUNIT);
            // A detached quantity has no unit and a scale of 0, and its text shows only the value.
            Assert.Null(len.ReferenceUnit);
            Assert.Equal(0.0, len.UnitScale);
            Assert.Equal("Length=(2.5)", len.ToString());
            // Once the quantity is inside properties of an IFC document, it takes the project's
            // length unit, and its text becomes "2.5 m".
            pset.Properties.AddItem(len);
            vdIFCUnits units = ifc.Project.Units;
            Assert.Same(units[UnitTypeEnum.LENGTHUNIT], len.ReferenceUnit);
            Assert.Equal("Length=(2.5 m)", len.ToString());
            // Redefining the length unit as METRE at scale 0.001 changes the suffix to "mm", even
            // for a quantity added earlier.
            units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 0.001);
            Assert.Equal("Length=(2.5 mm)", len.ToString());
            vdXPropertyIFCQuantity area = new vdXPropertyIFCQuantity("Area", 4.0, UnitTypeEnum.AREAUNIT);
            pset.Properties.AddItem(area);
            Assert.Equal("Area=(4 m ²)", area.ToString());
            vdXPropertyIFCQuantity mass = new vdXPropertyIFCQuantity("Mass", 3.0, UnitTypeEnum.MASSUNIT);
            pset.Properties.AddItem(mass);
            // GRAM at scale 1000 is shown as "kg", so the scale of 1000 picks the kilo form.
            units.AddItem(UnitTypeEnum.MASSUNIT, "GRAM", 1000.0);
            Assert.Equal("Mass=(3 kg)", mass.ToString());

            // Units: four defaults, an existing type updated in place, a new type appended.
            units = new vdIFCUnits();
            // A new table starts with four default units, one of them the length unit.
            Assert.Equal(4, units.Count);
            vdIFCUnit lunit = units[UnitTypeEnum.LENGTHUNIT];
            // Adding a type that already exists updates that unit in place and returns it, so the
            // count stays at 4 and lunit sees the new scale.
            Assert.Same(lunit, units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 0.01));
            Assert.Equal(4, units.Count);
            Assert.Equal(0.01, lunit.UnitScale);
            // A type not yet present is appended at index 4.
            vdIFCUnit time = units.AddItem(UnitTypeEnum.TIMEUNIT, "SECOND", 60);
            Assert.Same(time, units[4]);
            Assert.Null(units[UnitTypeEnum.FORCEUNIT]);
            // UnitTypeScale returns the unit's scale, 60 here, or 1.0 for a type with no unit,
            // such as FORCEUNIT.
            Assert.Equal(60.0, (double)CallInternal(units, "UnitTypeScale", UnitTypeEnum.TIMEUNIT));
            Assert.Equal(1.0, (double)CallInternal(units, "UnitTypeScale", UnitTypeEnum.FORCEUNIT));
            // InitLengthUnits(Inch) sets the length scale to 0.0254 m, and LUnits reads Inch back
            // from it.
            CallInternal(ifc.Project.Units, "InitLengthUnits", LengthUnits.Inch);
            Assert.Equal(0.0254, ifc.Project.Units[UnitTypeEnum.LENGTHUNIT].UnitScale);
            Assert.Equal(LengthUnits.Inch, ifc.LUnits);
            units.RemoveAll();
            Assert.Equal(0, units.Count);
            // After RemoveAll the type indexer returns null rather than a default unit.
            Assert.Null(units[UnitTypeEnum.LENGTHUNIT]);

            // vdIFCUnit as "type,name,scale": missing fields kept, unreadable ones defaulted, and
            // the text reads back in a culture with a decimal comma.
            vdIFCUnit u = new vdIFCUnit();
            u.FromString("AREAUNIT,SQUARE_METRE,0.0001");
            Assert.Equal(UnitTypeEnum.AREAUNIT, u.UnitType);
            Assert.Equal("AREAUNIT,SQUARE_METRE,0.0001", u.ToString());
            // A string with only the type changes just the type and keeps the earlier name and
            // scale.
            u.FromString("VOLUMEUNIT");
            Assert.Equal("VOLUMEUNIT,SQUARE_METRE,0.0001", u.ToString());
            // An unknown type falls back to USERDEFINED, and an unparseable scale becomes 0.
            u.FromString("nonsense,X,abc");
            Assert.Equal(UnitTypeEnum.USERDEFINED, u.UnitType);
            Assert.Equal(0.0, u.UnitScale);
            // The culture is saved here and restored in finally so later code on this thread is
            // unaffected.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, which is also the field separator, so the
                // round trip shows that the scale is written and read independently of culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                vdIFCUnit v = new vdIFCUnit() { BaseUnitName = "METRE", UnitScale = 0.3048 };
                vdIFCUnit w = new vdIFCUnit();
                w.FromString(v.ToString());
                Assert.Equal(0.3048, w.UnitScale);
                Assert.Equal("METRE", w.BaseUnitName);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LengthUnitsConversionArcSamplesAndColours()
        {
            vdIFCDocument ifc = NewIfc(out vdDocument doc);
            vdIFCUnits units = ifc.Project.Units;
            Assert.Equal(LengthUnits.Metre, ifc.LUnits);
            // The default length unit is the metre, so 250 in metres stays 250.
            Assert.Equal(250.0, ifc.ConvertToUnit(250, LengthUnits.Metre));
            units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 0.001);
            Assert.Equal(LengthUnits.Millimetre, ifc.LUnits);
            // At scale 0.001 the document works in millimetres: 250 mm is 25 cm, 0.25 m, 250/304.8
            // ft and 250/25.4 in, compared to the given number of decimals.
            Assert.Equal(25.0, ifc.ConvertToUnit(250, LengthUnits.Centimetre), 9);
            Assert.Equal(0.25, ifc.ConvertToUnit(250, LengthUnits.Metre), 12);
            Assert.Equal(250 / 304.8, ifc.ConvertToUnit(250, LengthUnits.Foot), 12);
            Assert.Equal(250 / 25.4, ifc.ConvertToUnit(250, LengthUnits.Inch), 12);
            units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 0.01);
            Assert.Equal(LengthUnits.Centimetre, ifc.LUnits);
            // A FOOT unit at FeetToMetre is reported as Foot, and 1 ft converts to 12 in.
            units.AddItem(UnitTypeEnum.LENGTHUNIT, "FOOT", IfcUnitAssignment.FeetToMetre);
            Assert.Equal(LengthUnits.Foot, ifc.LUnits);
            Assert.Equal(12.0, ifc.ConvertToUnit(1, LengthUnits.Inch), 9);
            // A scale of 0.002 matches no named unit, and LUnits reports Metre.
            units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 0.002);
            Assert.Equal(LengthUnits.Metre, ifc.LUnits);

            vdIFCRenderProperties rp = ifc.RenderProperties;
            // The original sample count is kept and restored in finally so the setting is left as
            // it was found.
            int samples = rp.ArcSamples;
            try
            {
                // Values are clamped to the range 4 to 24: 2 becomes 4, 30 becomes 24, and 12 is
                // kept.
                rp.ArcSamples = 2;
                Assert.Equal(4, rp.ArcSamples);
                rp.ArcSamples = 30;
                Assert.Equal(24, rp.ArcSamples);
                rp.ArcSamples = 12;
                Assert.Equal(12, rp.ArcSamples);
            }
            finally
            {
                rp.ArcSamples = samples;
            }
            // Of the values tried, only all-zero ARGB reads back as Color.Empty. Alpha 1 with
            // black, and alpha 0 with blue 5, are kept as they are.
            rp.IFCWindowColor = Color.FromArgb(0, 0, 0, 0);
            Assert.Equal(Color.Empty, rp.IFCWindowColor);
            rp.IFCWindowColor = Color.FromArgb(1, 0, 0, 0);
            Assert.Equal(Color.FromArgb(1, 0, 0, 0), rp.IFCWindowColor);
            rp.IFCSpaceColor = Color.FromArgb(0, 0, 0, 0);
            Assert.Equal(Color.Empty, rp.IFCSpaceColor);
            rp.IFCSpaceColor = Color.FromArgb(0, 0, 0, 5);
            Assert.Equal(Color.FromArgb(0, 0, 0, 5), rp.IFCSpaceColor);
        }

        [Fact]
        public void Geometry_TransformBoundsElevationExplodeSelection()
        {
            vdIFCDocument ifc = NewIfc(out vdDocument doc);
            // The boxes span P1 (0,0,0)-(1,1,1), P2 (5,0,-2)-(6,1,-1), H (20,0,-9)-(21,1,-8) and G
            // (-20,0,9)-(-19,1,10).
            vdIFCProduct p1 = Wall(doc, "P1", 0, 0), p2 = Wall(doc, "P2", 5, -2), hidden = Wall(doc, "H", 20, -9), gone = Wall(doc, "G", -20, 9);
            vdIFCBuildingStorey storey = Storey(ifc, p1, p2, hidden, gone);
            hidden.Visible = false;
            gone.Deleted = true;
            // Hidden products are left out of the document's box; deleted ones out of every box.
            Box box = ifc.BoundingBox;
            // Only P1 and P2 count here, giving (0,0,-2) to (6,1,1), and the document elevation is
            // their lowest z, -2.
            AssertPoint(0, 0, -2, box.Min);
            AssertPoint(6, 1, 1, box.Max);
            Assert.Equal(-2.0, ifc.Elevation);
            // The storey, site and project elevations include hidden H, so they reach -9.
            Assert.Equal(-9.0, storey.Elevation);
            Assert.Equal(-9.0, ifc.Project.Site.Elevation);
            Assert.Equal(-9.0, ifc.Project.Elevation);
            // The building box includes H, with max x 21, but leaves out deleted G, which would
            // raise max z to 10.
            AssertPoint(21, 1, 1, ifc.Project.Site.Buildings[0].GetBoundingBox().Max);
            storey.Visible = false;
            // A hidden storey leaves the project and building boxes empty.
            Assert.True(ifc.Project.GetBoundingBox().IsEmpty);
            Assert.True(ifc.Project.Site.Buildings[0].GetBoundingBox().IsEmpty);
            storey.Visible = true;

            // Identity does nothing; otherwise every product moves, hidden ones too.
            ifc.Transformby(new Matrix());
            // Placements start as the unit matrix and stay that way under the identity transform.
            Assert.True(p1.Placement.IsUnitMatrix());
            Matrix move = new Matrix();
            move.TranslateMatrix(new gPoint(10, 0, 5));
            ifc.Transformby(move);
            foreach (vdIFCProduct p in new[] { p1, p2, hidden, gone })
                AssertPoint(10, 0, 5, p.Placement.Offset);
            box = ifc.BoundingBox;
            // The visible box moves by the same amount, from (0,0,-2)-(6,1,1) to
            // (10,0,3)-(16,1,6), and the elevation rises from -2 to 3.
            AssertPoint(10, 0, 3, box.Min);
            AssertPoint(16, 1, 6, box.Max);
            Assert.Equal(3.0, ifc.Elevation);

            // Explode bakes the placement into copies and resolves ByBlock colours.
            p1.PenColor = new vdColor(Color.Red);
            vdFigure child = p1.Entities[0];
            child.PenColor = new vdColor(vdColor.ColorType.VdByBlock);
            // Explode copies the product's single child with the placement applied, so the copy
            // starts at (10,0,5) and its ByBlock pen becomes the product's red.
            vdEntities parts = p1.Explode();
            Assert.Equal(1, parts.Count);
            Assert.NotSame(child, parts[0]);
            AssertPoint(10, 0, 5, parts[0].BoundingBox.Min);
            Assert.Equal(Color.Red.ToArgb(), parts[0].PenColor.SystemColor.ToArgb());
            // The original child keeps its ByBlock pen and local position and stays in the
            // product, so Explode leaves the product unchanged.
            Assert.True(child.PenColor.ByBlock);
            AssertPoint(0, 0, 0, child.BoundingBox.Min);
            Assert.Same(child, p1.Entities[0]);
            // Exploding the document yields copies of the two visible, undeleted products, with P1
            // first.
            vdEntities copies = ifc.Explode();
            Assert.Equal(2, copies.Count);
            Assert.Equal("P1", ((vdIFCProduct)copies[0]).Name);
            Assert.NotSame(p1, copies[0]);

            // Product mode adds every product (hidden ones too) and not the document itself;
            // Document mode adds nothing and lets the caller add the document.
            vdSelection set = new vdSelection();
            // In the default product mode, AddToSelection returns false. It is called twice, and
            // the set then holds four entries including hidden.
            Assert.False(ifc.AddToSelection(set, true, vdSelection.AddItemCheck.Nochecking));
            Assert.False(ifc.AddToSelection(set, true, vdSelection.AddItemCheck.Nochecking));
            Assert.Equal(4, set.Count);
            Assert.Contains<vdFigure>(hidden, set);
            ifc.RenderProperties.SelectionMode = vdIFCRenderProperties.SelectionFlag.Document;
            set = new vdSelection();
            // In Document mode the call returns true and adds nothing.
            Assert.True(ifc.AddToSelection(set, true, vdSelection.AddItemCheck.Nochecking));
            Assert.Equal(0, set.Count);
            vdIFCDocument empty = NewIfc(out doc);
            // An IFC document with no products also returns true and adds nothing, even in the
            // default mode.
            Assert.True(empty.AddToSelection(set, true, vdSelection.AddItemCheck.Nochecking));
            Assert.Equal(0, set.Count);
        }

        [Fact]
        public void CloneAndMatchProperties_ProjectAndProduct()
        {
            vdIFCDocument ifc = NewIfc(out vdDocument doc);
            vdIFCProduct p = Wall(doc, "W", 0, 0);
            Storey(ifc, p);
            vdIFCProject project = ifc.Project;
            project.Name = "N";
            project.LongName = "L";
            project.Phase = "Ph";
            project.TrueNorth = new Vector(1, 0, 0);
            // The setup gives the project units, properties and a true north, and gives the
            // product a placement and a pen colour, so the clone checks below have something to
            // compare.
            project.Units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 0.001);
            project.PropertiesGroup.Add("Pset_Project").Properties.Add("A", 1);
            p.PropertiesGroup.Add("Pset_Wall").Properties.Add("B", "b");
            Matrix move = new Matrix();
            move.TranslateMatrix(new gPoint(1, 2, 3));
            p.Transformby(move);
            p.PenColor = new vdColor(Color.Blue);

            // The clone shares no mutable parts, keeps the ids and sits in no document.
            vdIFCProject clone = (vdIFCProject)project.Clone();
            Assert.Equal(new[] { "N", "L", "Ph" }, new[] { clone.Name, clone.LongName, clone.Phase });
            Assert.Equal(project.IFCGlobalId, clone.IFCGlobalId);
            Assert.Null(clone.IFCDocument);
            Assert.NotSame(project.TrueNorth, clone.TrueNorth);
            Assert.Equal(1.0, clone.TrueNorth.x);
            Assert.NotSame(project.Units, clone.Units);
            Assert.Equal(0.001, clone.Units[UnitTypeEnum.LENGTHUNIT].UnitScale);
            // Changing the clone's length unit leaves the project's scale at 0.001, so the unit
            // tables are separate.
            clone.Units.AddItem(UnitTypeEnum.LENGTHUNIT, "METRE", 1);
            Assert.Equal(0.001, project.Units[UnitTypeEnum.LENGTHUNIT].UnitScale);
            Assert.Equal(1, clone.PropertiesGroup.FindName("pset_project").Properties["A"]);
            Assert.NotSame(project.PropertiesGroup.FindName("Pset_Project"), clone.PropertiesGroup.FindName("Pset_Project"));
            Assert.Equal(project.Sites.Count, clone.Sites.Count);
            // The product under the clone is a separate object with the same id. The RemoveItem
            // below returns true because cp belongs to the clone's tree.
            vdIFCProduct cp = clone.Sites[0].Buildings[0].BuildingStoreys[0].Products[0];
            Assert.NotSame(p, cp);
            Assert.Equal(p.IFCGlobalId, cp.IFCGlobalId);
            Assert.True(((IvdObjectCollection)clone.Sites[0].Buildings[0].BuildingStoreys[0].Products).RemoveItem(cp));

            // MatchProperties takes a copy of the project and links it to the receiving document.
            vdIFCDocument ifc2 = NewIfc(out vdDocument doc2);
            vdIFCSite oldSite = ifc2.Project.Site;
            // MatchProperties replaces ifc2's project with a copy of ifc's project, so the old
            // site's id leaves ifc2's registry.
            ifc2.MatchProperties(ifc, doc2);
            Assert.Null(ifc2.GetObjectFromGlobalId(oldSite.IFCGlobalId));
            Assert.NotSame(project, ifc2.Project);
            Assert.Equal("N", ifc2.Project.Name);
            Assert.Same(ifc2, ifc2.Project.IFCDocument);
            Assert.Same(ifc2, ifc2.Project.Owner);
            Assert.Equal(ifc.IFCFileName, ifc2.IFCFileName);
            // Each document keeps its own registry, so the same id resolves to p in ifc and to its
            // copy p2 in ifc2.
            vdIFCProduct p2 = (vdIFCProduct)ifc2.GetObjectFromGlobalId(p.IFCGlobalId);
            Assert.NotSame(p, p2);
            Assert.Same(ifc2, p2.IFCDocument);
            Assert.Same(p, ifc.GetObjectFromGlobalId(p.IFCGlobalId));
            Assert.Same(ifc2.Project.Site, ifc2.GetObjectFromGlobalId(ifc2.Project.Site.IFCGlobalId));
            Assert.True(((IvdObjectCollection)ifc2.Project.Site.Buildings[0].BuildingStoreys[0].Products).RemoveItem(p2));

            // A product copy: same values and id, own properties, placement and entities.
            vdIFCProduct pc = (vdIFCProduct)p.Clone(doc);
            Assert.Equal(new[] { "W", "d", "IfcWall", p.IFCGlobalId }, new[] { pc.Name, pc.Description, pc.IFCType, pc.IFCGlobalId });
            Assert.Null(pc.Owner);
            Assert.NotSame(p.PropertiesGroup, pc.PropertiesGroup);
            Assert.Equal("b", pc.PropertiesGroup.FindName("Pset_Wall").Properties["B"]);
            Assert.NotSame(p.Placement, pc.Placement);
            AssertPoint(1, 2, 3, pc.Placement.Offset);
            Assert.Equal(1, pc.Entities.Count);
            Assert.NotSame(p.Entities[0], pc.Entities[0]);
            Assert.Equal(Color.Blue.ToArgb(), pc.PenColor.SystemColor.ToArgb());
            // The copy's box starts at (1,2,3) because the translation applied to p is carried in
            // the copied placement.
            AssertPoint(1, 2, 3, pc.BoundingBox.Min);
            vdIFCProduct q = Wall(doc, "Q", 7, 7);
            // q takes p's name and geometry, and its box moves from (7,0,7) to (1,2,3).
            q.MatchProperties(p, doc);
            Assert.Equal("W", q.Name);
            AssertPoint(1, 2, 3, q.BoundingBox.Min);
            // Matching a product with itself must not duplicate its entities, so the count stays
            // 1.
            p.MatchProperties(p, doc);
            Assert.Equal(1, p.Entities.Count);
        }
    }
}
