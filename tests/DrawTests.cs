/*
 * Draws IFC documents opened from the example file into RecordingRender, which overrides four draw
 * calls of the host render. For each polyface, face, solid polygon or polyline it records the
 * points in render space, the pen, the edge effect and the last figure on the figure list. BoxOf
 * gathers the points recorded under one figure, so a product's drawn extent can be compared with
 * expected coordinates. The facts also check that drawing leaves the pen stack, the matrix, the
 * edge effect and the figure list of the render as they were.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using vdIFC;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using Xunit;

namespace vdTests
{
    /// <summary>
    /// A render that records each primitive it is asked to draw: its points in render space, the
    /// pen, the edge effect and the outermost figure on the figure list at that moment.
    /// </summary>
    class RecordingRender : vdRender
    {
        public class Prim
        {
            public object Sender;
            public gPoints Points = new gPoints();
            public vdGdiPenStyle Pen;
            public vdRenderGlobalProperties.EdgeEffectFlag Edge;
            public object Outermost;
        }
        public readonly List<Prim> Prims = new List<Prim>();

        public RecordingRender()
        {
            // The render is started at construction so a fact can draw into it directly.
            StartDraw(true);
        }
        void Add(object sender, IEnumerable<gPoint> points)
        {
            // The pen and the edge effect are read at the moment of drawing, and Outermost is null
            // when the figure list is empty.
            var prim = new Prim { Sender = sender, Pen = PenStyle, Edge = GlobalProperties.EdgeEffect, Outermost = DrawFigureList.LastOrDefault() };
            foreach (gPoint p in points)
                prim.Points.Add(CurrentMatrix.Transform(p));
            Prims.Add(prim);
        }
        public override DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
        {
            Add(sender, VertexList);
            // Nothing is drawn; the call only records and returns the render's current status.
            return StatusDraw;
        }
        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            Add(sender, new[] { p1, p2, p3, p4 });
        }
        public override void DrawSolidPolygon(object sender, gPoints inpoints, PolygonType ptype)
        {
            Add(sender, inpoints);
        }
        public override void DrawPLine(object sender, gPoints points)
        {
            Add(sender, points);
        }
        /// <summary>The box around the points of the primitives drawn with the given outermost figure.</summary>
        public Box BoxOf(object outermost)
        {
            var box = new Box();
            // Figures are matched by reference.
            foreach (var prim in Prims.Where(p => p.Outermost == outermost))
                foreach (gPoint q in prim.Points)
                    box.AddPoint(q);
            return box;
        }
    }

    /// <summary>Drawing the IFC document through a render (vdIFCDocument, vdProductGroup and vdIFCProduct Draw, ifcrender.DrawEntities).</summary>
    public class DrawTests
    {
        static vdIFCProduct Product(vdIFCDocument doc, string name) =>
            doc.Project.GetAllEntities(true).OfType<vdIFCProduct>().Single(p => p.Name == name);

        static void AssertBox(Box box, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            Assert.False(box.IsEmpty);
            // Coordinates are rounded to six decimals to absorb floating-point error from the
            // placements.
            Assert.Equal(new[] { x0, y0, z0, x1, y1, z1 }, new[] { box.Min.x, box.Min.y, box.Min.z, box.Max.x, box.Max.y, box.Max.z }.Select(v => System.Math.Round(v, 6)));
        }

        [Fact]
        public void DrawsWallAndSlabAtTheirPlacesWithEvaluationText()
        {
            var doc = IfcTestHelpers.Open(IfcTestHelpers.Data("example.ifc"));
            var render = new RecordingRender();
            doc.Draw(render);
            // The wall is extruded from z 0; the slab's placement puts it 200 below the storey.
            AssertBox(render.BoxOf(Product(doc, "Wall 1")), 0, 0, 0, 5000, 200, 3000);
            AssertBox(render.BoxOf(Product(doc, "Slab 1")), 0, 0, -200, 5000, 4000, 0);
            // The door sits under the opening's placement, 1000 along the wall.
            AssertBox(render.BoxOf(Product(doc, "Door 1")), 1000, 75, 0, 1900, 125, 2100);
            // The render carries "IFC Evaluation" as its evaluation text after drawing.
            Assert.Equal("IFC Evaluation", render.GlobalProperties.GetEvTxt());
        }

        [Fact]
        public void WindowAndSpaceColoursAndPenStack()
        {
            var doc = IfcTestHelpers.Open(IfcTestHelpers.Data("example.ifc"));
            doc.RenderProperties.IFCWindowColor = Color.FromArgb(30, 0, 128, 128);
            doc.RenderProperties.IFCSpaceColor = Color.FromArgb(40, 0, 0, 255);
            var door = Product(doc, "Door 1");
            // With the children set to ByBlock, the door's own pen decides the drawn colour.
            foreach (vdFigure f in door.Entities)
                f.PenColor = new vdColor(vdColor.ColorType.VdByBlock);
            // The marker is pushed before drawing and must still be current afterwards, which
            // shows the pen stack was balanced.
            var marker = new vdGdiPenStyle(Color.Green, 255);
            // The door's pen as drawn, after the render is checked to be left as it was.
            vdGdiPenStyle DrawDoor(string ifctype, vdColor pen)
            {
                door.IFCType = ifctype;
                door.PenColor = pen;
                var render = new RecordingRender();
                render.PushPenstyle(marker);
                doc.Draw(render);
                Assert.Same(marker, render.PenStyle);
                Assert.Null(render.LockPenStyle);
                Assert.True(render.CurrentMatrix.IsUnitMatrix());
                // All primitives drawn under the door must share one pen.
                var pens = render.Prims.Where(p => p.Outermost == door).Select(p => p.Pen).Distinct().ToList();
                Assert.Single(pens);
                return pens[0];
            }
            // A window with a ByBlock pen takes the configured window colour, including its alpha
            // of 30, while an explicit red pen stays red.
            var window = DrawDoor("IfcWindow", new vdColor(vdColor.ColorType.VdByBlock));
            Assert.Equal(Color.FromArgb(30, 0, 128, 128), window.color);
            Assert.Equal(30, window.AlphaBlending);
            Assert.Equal(Color.Red.ToArgb(), DrawDoor("IfcWindow", new vdColor(Color.Red)).color.ToArgb());
            // A space's own colour with the configured alpha, locked over its children's colours.
            foreach (vdFigure f in door.Entities)
                f.PenColor = new vdColor(Color.Yellow);
            // A space is drawn in its own red with the space alpha of 40, not in its children's
            // yellow, while a door shows the yellow.
            var space = DrawDoor("IfcSpace", new vdColor(Color.Red));
            Assert.Equal(Color.Red.ToArgb(), space.color.ToArgb());
            Assert.Equal(40, space.AlphaBlending);
            Assert.Equal(Color.Yellow.ToArgb(), DrawDoor("IfcDoor", new vdColor(Color.Red)).color.ToArgb());
        }

        [Fact]
        public void DocumentSelectionAndEdgeEffect()
        {
            var doc = IfcTestHelpers.Open(IfcTestHelpers.Data("example.ifc"));
            doc.RenderProperties.EdgeEffect = vdRenderGlobalProperties.EdgeEffectFlag.SurfaceOutline;
            var render = new RecordingRender();
            doc.Draw(render);
            Assert.All(render.Prims, p => Assert.IsType<vdIFCProduct>(p.Outermost));
            // Every primitive is drawn with SurfaceOutline, and the render's edge effect is back
            // to Default after drawing.
            Assert.All(render.Prims, p => Assert.Equal(vdRenderGlobalProperties.EdgeEffectFlag.SurfaceOutline, p.Edge));
            Assert.Equal(vdRenderGlobalProperties.EdgeEffectFlag.Default, render.GlobalProperties.EdgeEffect);

            doc.RenderProperties.SelectionMode = vdIFCRenderProperties.SelectionFlag.Document;
            render = new RecordingRender();
            doc.Draw(render);
            Assert.NotEmpty(render.Prims);
            // In Document mode every primitive is recorded under the document itself, and the
            // figure list is empty afterwards.
            Assert.All(render.Prims, p => Assert.Same(doc, p.Outermost));
            Assert.Empty(render.DrawFigureList);
        }
    }
}
