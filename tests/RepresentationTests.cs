using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using vdIFC;
using VectorDraw.Geometry;
using VectorDraw.Geometry.GpcWrapper;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace vdTests
{
    /// <summary>
    /// Each representation kind that opening converts (UtilsForOpen) comes out as the figures its
    /// code builds, at the right size and place. Every data file places its products in a building
    /// at (1000,2000,0), a storey 500 up and a product placement turned 90 degrees (local X along
    /// world Y), so a local point (x,y,z) lands at (1000-y, 2000+x, 500+z).
    /// </summary>
    public class RepresentationTests
    {
        static vdIFCDocument OpenRep(string name)
        {
            List<string> errors = new List<string>();
            vdIFCDocument doc = IfcTestHelpers.Open(IfcTestHelpers.Data(name), errors);
            Assert.NotNull(doc);
            Assert.Empty(errors);
            return doc;
        }

        /// <summary>The product's figures, checked to be of the given types in order.</summary>
        static vdFigure[] Figures(vdIFCDocument doc, string name, params Type[] types)
        {
            vdIFCProduct product = IfcTestHelpers.Products(doc).Single(p => p.Name == name);
            vdFigure[] figures = product.Entities.Cast<vdFigure>().ToArray();
            Assert.Equal(types, figures.Select(f => f.GetType()).ToArray());
            return figures;
        }

        static void AssertBox(Box box, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            double[] expected = { x0, y0, z0, x1, y1, z1 };
            double[] actual = { box.Min.x, box.Min.y, box.Min.z, box.Max.x, box.Max.y, box.Max.z };
            for (int i = 0; i < 6; i++)
                Assert.True(Math.Abs(expected[i] - actual[i]) < 0.01, string.Format("box {0} .. {1}, expected ({2})", box.Min, box.Max, string.Join(",", expected)));
        }

        /// <summary>The product's world box, given as the local box it must come from.</summary>
        static void AssertPlaced(vdIFCDocument doc, string name, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            AssertBox(IfcTestHelpers.Products(doc).Single(p => p.Name == name).BoundingBox, 1000 - y1, 2000 + x0, 500 + z0, 1000 - y0, 2000 + x1, 500 + z1);
        }

        static int Faces(vdFigure f)
        {
            return ((vdPolyface)f).FaceList.Count / 5;
        }

        [Fact]
        public void ExtrudedProfilesKeepTheirSizeThroughThePlacementChain()
        {
            vdIFCDocument doc = OpenRep("rep_profiles.ifc");
            // Local x0, y0, x1, y1 of each profile; every extrusion runs 100 up.
            var boxes = new Dictionary<string, double[]>
            {
                ["Rect"] = new double[] { 150, -150, 350, 250 },   // 400 x 200 turned 90 degrees at (250,50)
                ["RoundRect"] = new double[] { -200, -100, 200, 100 },
                ["HollowRect"] = new double[] { -200, -100, 200, 100 },
                ["Circle"] = new double[] { -100, -100, 100, 100 },
                ["HollowCircle"] = new double[] { -100, -100, 100, 100 },
                ["Ellipse"] = new double[] { -300, -100, 300, 100 }, // semi axis 1 along X
                ["I"] = new double[] { -100, -150, 100, 150 },
                ["L"] = new double[] { -50, -100, 50, 100 },
                ["T"] = new double[] { -100, -150, 100, 150 },
                ["U"] = new double[] { -50, -150, 50, 150 },
                ["C"] = new double[] { -50, -100, 50, 100 },
                ["Z"] = new double[] { -95, -100, 95, 100 },
                ["Trapezium"] = new double[] { -100, -50, 100, 50 },
                ["Arbitrary"] = new double[] { 0, 0, 300, 100 },
                ["Voids"] = new double[] { 0, 0, 300, 100 },
            };
            foreach (var b in boxes)
            {
                vdSectionPath solid = (vdSectionPath)Figures(doc, b.Key, typeof(vdSectionPath))[0];
                AssertPlaced(doc, b.Key, b.Value[0], b.Value[1], 0, b.Value[2], b.Value[3], 100);
                // Hollow profiles and profiles with voids get one void section after the outer one.
                int sections = b.Key.StartsWith("Hollow") || b.Key == "Voids" ? 2 : 1;
                Assert.Equal(sections, solid.Sections.Count);
                if (sections == 2)
                    Assert.Equal(ClippingOperation.VdOpADDToVoid, solid.Sections[1].Operation);
            }
            // A composite profile gathers the curves of every sub-profile, each at its own position.
            vdSectionPath composite = (vdSectionPath)Figures(doc, "Composite", typeof(vdSectionPath))[0];
            Box curves = new Box();
            foreach (vdCurves section in composite.Sections)
                foreach (vdCurve curve in section)
                    curves.AddBox(curve.BoundingBox);
            AssertBox(curves, -250, -50, 0, 250, 50, 0);

            // An oblique extrusion (radius 150 at (1000,1000), 3000 along (0,0.6,0.8)) is drawn as
            // its mesh, one sheared cylinder: every drawn point is a vertex of the mesh.
            vdSectionPath oblique = (vdSectionPath)Figures(doc, "Oblique", typeof(vdSectionPath))[0];
            AssertPlaced(doc, "Oblique", 850, 850, 0, 1150, 2950, 2400);
            gPoints mesh = oblique.ToMesh(0).VertexList;
            var render = new RecordingRender();
            oblique.Draw(render);
            var drawn = render.Prims.SelectMany(p => p.Points).ToList();
            Assert.NotEmpty(drawn);
            Assert.All(drawn, q => Assert.Contains(mesh, v => gPoint.Distance3D(v, q) < 0.01));
        }

        [Fact]
        public void RevolvedDiskAndSurfaceCurveSweepsBuildSections()
        {
            vdIFCDocument doc = OpenRep("rep_sweeps.ifc");
            // A 100 x 200 rectangle at x 250..350 turned a quarter about +Y sweeps down to z -350.
            Figures(doc, "Revolved", typeof(vdSectionRevolved));
            AssertPlaced(doc, "Revolved", 0, -100, -350, 350, 100, 0);
            vdSectionPath disk = (vdSectionPath)Figures(doc, "Disk", typeof(vdSectionPath))[0];
            Assert.Equal(2, disk.Sections.Count); // the inner radius
            AssertPlaced(doc, "Disk", 0, -50, -50, 1000, 50, 50);
            // A circle of radius 20 along (0,0,0)-(500,0,0)-(500,500,0) in the reference plane.
            Figures(doc, "Surface", typeof(vdSectionPath));
            AssertPlaced(doc, "Surface", 0, -20, -20, 520, 500, 20);
            // The same path as a composite curve of two segments is swept along both.
            Figures(doc, "SurfaceComposite", typeof(vdSectionPath));
            AssertPlaced(doc, "SurfaceComposite", 0, -20, -20, 520, 500, 20);
            // A full turn about +Y gives the whole ring.
            Figures(doc, "FullTurn", typeof(vdSectionRevolved));
            AssertPlaced(doc, "FullTurn", -350, -100, -350, 350, 100, 350);
        }

        [Fact]
        public void BrepsFaceSetsAndSurfaceModelsBuildPolyfaces()
        {
            vdIFCDocument doc = OpenRep("rep_breps.ifc");
            vdFigure[] brep = Figures(doc, "Brep", typeof(vdPolyface), typeof(vdPolyface));
            // Five side quads plus two pentagons of three triangles each.
            Assert.Equal(11, Faces(brep[0]));
            AssertBox(brep[0].BoundingBox, -50, 0, 0, 250, 200, 300);
            // The face with a hole stays in its own vertical plane.
            AssertBox(brep[1].BoundingBox, 0, 50, 0, 400, 50, 400);
            AssertPlaced(doc, "Brep", -50, 0, 0, 400, 200, 400);

            vdPolyface triangles = (vdPolyface)Figures(doc, "Triangles", typeof(vdPolyface))[0];
            Assert.Equal(4, triangles.VertexList.Count);
            Assert.Equal(4, Faces(triangles));
            AssertPlaced(doc, "Triangles", 0, 0, 0, 100, 100, 100);
            Figures(doc, "Polygons", typeof(vdPolyface));
            AssertPlaced(doc, "Polygons", 0, 0, 0, 300, 200, 50);

            vdFigure[] surfaces = Figures(doc, "Surfaces", typeof(vdPolyface), typeof(vdPolyface));
            Assert.Equal(2, Faces(surfaces[0]));
            AssertBox(surfaces[0].BoundingBox, 0, 0, 0, 250, 100, 300);
            Assert.Equal(1, Faces(surfaces[1]));
            AssertBox(surfaces[1].BoundingBox, 100, 100, 0, 250, 200, 300);
        }

        [Fact]
        public void BooleansKeepTheFirstOperandAndPrimitivesTakeTheirPositions()
        {
            vdIFCDocument doc = OpenRep("rep_booleans.ifc");
            // One figure in place of the first operand; the cutter is not added on its own.
            AssertBox(Figures(doc, "Cut", typeof(vdPolyface))[0].BoundingBox, 0, 0, 0, 300, 200, 100);
            // A clipping by a half space, clipped again by a polygonal bounded half space: the
            // extrusion's depth travels to the outer result for its cutters.
            vdFigure clip = Figures(doc, "Clip", typeof(vdPolyface))[0];
            Assert.Equal(300.0, (double)clip.XProperties["IFC_thick"]);
            AssertBox(clip.BoundingBox, -200, -100, 0, 200, 100, 300);
            // A first operand that is not converted (a disk swept round a circle): the union is the second.
            AssertBox(Figures(doc, "NoFirst", typeof(vdPolyface))[0].BoundingBox, 10, 20, 30, 110, 220, 330);

            Type pf = typeof(vdPolyface);
            vdFigure[] p = Figures(doc, "Primitives", pf, pf, pf, pf, pf);
            AssertBox(p[0].BoundingBox, 10, 20, 30, 110, 220, 330);      // block in a csg solid
            AssertBox(p[1].BoundingBox, -50, -50, 950, 50, 50, 1050);    // sphere
            AssertBox(p[2].BoundingBox, 950, -50, 0, 1050, 50, 200);     // cylinder
            AssertBox(p[3].BoundingBox, 1950, -50, 0, 2050, 50, 200);    // cone
            AssertBox(p[4].BoundingBox, 3000, 0, 0, 3100, 60, 80);       // pyramid
            Assert.Equal(5, ((vdPolyface)p[4]).VertexList.Count);
            Assert.Equal(5, Faces(p[4]));
        }

        [Fact]
        public void CurvesAndCurveSetsBuildCurveFigures()
        {
            vdIFCDocument doc = OpenRep("rep_curves.ifc");
            // A polyline then a circle trimmed from parameter 0 to the point (500,100).
            vdFigure[] composite = Figures(doc, "Composite", typeof(vdPolyline), typeof(vdArc));
            AssertBox(composite[0].BoundingBox, 0, 0, 0, 100, 50, 0);
            Assert.Equal(100, ((vdArc)composite[1]).Radius, 6);
            AssertBox(composite[1].BoundingBox, 500, 0, 0, 600, 100, 0);
            AssertPlaced(doc, "Composite", 0, 0, 0, 600, 100, 0);

            vdFigure[] set = Figures(doc, "Set", typeof(vdEllipse), typeof(vdLine), typeof(vdLine), typeof(vdPolyline));
            AssertBox(set[0].BoundingBox, -200, -100, 0, 200, 100, 0);
            AssertBox(set[1].BoundingBox, 12, 0, 0, 15, 0, 0);   // line from (10,0,0) trimmed to 2..5
            AssertBox(set[2].BoundingBox, 10, 0, 0, 11, 0, 0);   // the untrimmed line's unit step

            vdPolyline spline = (vdPolyline)Figures(doc, "Spline", typeof(vdPolyline))[0];
            Assert.Equal(VdConstSplineFlag.VdUniformCSplinePoly, spline.SPlineFlag);
            Assert.Equal(4, spline.VertexList.Count);
            Assert.Equal(2, spline.Knots.Count);

            // A line index, then an arc from (100,0) through (200,100) to (100,200).
            vdFigure[] indexed = Figures(doc, "Indexed", typeof(vdLine), typeof(vdArc));
            AssertBox(indexed[0].BoundingBox, 0, 0, 0, 100, 0, 0);
            Assert.Equal(100, ((vdArc)indexed[1]).Radius, 6);
            AssertBox(indexed[1].BoundingBox, 100, 0, 0, 200, 200, 0);
        }

        [Fact]
        public void MappedItemsAndDeclaredTypesBecomeBlockInserts()
        {
            vdIFCDocument doc = OpenRep("rep_mapped.ifc");
            // A 10 cube moved (100,0,0) inside a map whose origin turns X to Y, then scaled 2 and
            // lifted 1000: (0..10)^3 -> x 100..110 -> y 100..110, x -10..0 -> x -20..0, y 200..220, z 1000..1020.
            vdInsert mapped = (vdInsert)Figures(doc, "Mapped", typeof(vdInsert))[0];
            Assert.IsType<vdInsert>(mapped.Block.Entities[0]);
            AssertPlaced(doc, "Mapped", -20, 200, 1000, 0, 220, 1020);

            // The type's map becomes a product of block inserts on the "Extra" site; the map's
            // origin (5,5,5) is built into the block.
            vdIFCSite extra = doc.Project.Sites.Cast<vdIFCSite>().Single(s => s.Name.StartsWith("Extra "));
            vdIFCProduct types = extra.Products.Cast<vdIFCProduct>().Single();
            Assert.Equal("Types", types.Name);
            vdInsert type = (vdInsert)types.Entities.Cast<vdFigure>().Single();
            Assert.Equal("IFC_124", type.Block.Name);
            AssertBox(type.BoundingBox, 5, 5, 5, 55, 55, 55);
        }

        [Fact]
        public void StylesGiveColoursTexturesAndLayers()
        {
            vdIFCDocument doc = OpenRep("rep_styles.ifc");
            vdIFCProduct product = IfcTestHelpers.Products(doc).Single(p => p.Name == "Styled");
            vdFigure[] f = product.Entities.Cast<vdFigure>().ToArray();
            Assert.Equal(7, f.Length);
            // Red at transparency 0.25, on the figure or (ByBlock) on the product.
            vdColor red = f[0].PenColor.ByBlock ? product.PenColor : f[0].PenColor;
            Assert.Equal(Color.Red.ToArgb(), red.SystemColor.ToArgb());
            Assert.Equal(191, red.AlphaBlending);
            // Image texture: the file, and the inverse of its scale-2 transform.
            Assert.Equal("wood.png", f[1].PenColor.MaterialImage.FileName);
            Assert.Equal(0.5, f[1].PenColor.MaterialMatrix.Xdir.x, 9);
            // Pixel (2 x 1, RGB) and blob (a 3 x 2 PNG) textures without a transform.
            Assert.Equal(new Size(2, 1), new Size(f[2].PenColor.MaterialImage.ImageBind.Width, f[2].PenColor.MaterialImage.ImageBind.Height));
            Assert.Equal(new Size(3, 2), new Size(f[3].PenColor.MaterialImage.ImageBind.Width, f[3].PenColor.MaterialImage.ImageBind.Height));
            Assert.NotEqual(f[2].PenColor.MaterialImage.Name, f[3].PenColor.MaterialImage.Name);
            // Layers: without a colour ByBlock, with a style its colour, a representation's layer
            // for its items; unstyled figures are ByBlock.
            Assert.Equal("IFC_Walls", f[4].Layer.Name);
            Assert.True(f[4].Layer.PenColor.ByBlock);
            Assert.True(f[4].PenColor.ByBlock);
            Assert.Equal("IFC_Red", f[5].Layer.Name);
            Assert.Equal(Color.Red.ToArgb(), f[5].Layer.PenColor.SystemColor.ToArgb());
            Assert.Equal("IFC_Body", f[6].Layer.Name);
        }
    }
}
