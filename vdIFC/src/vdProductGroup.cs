/*
 * Implements a composite figure that keeps child entities in local coordinates and positions them
 * all with one placement matrix. Serialization writes the placement and the children after the
 * base fields, and deserialization restores them by field name. The placement is pushed onto the
 * render's matrix stack while drawing, applied to the children's combined bounding box, and
 * applied to cloned copies when exploding. Detaching the group disposes ownerless children, and
 * attaching it to a document sets document defaults on the group and each child.
 */
namespace vdIFC
{
    using System;
    using VectorDraw.Render;
    using VectorDraw.Geometry;
    using VectorDraw.Professional;
    using VectorDraw.Professional.vdCollections;
    using VectorDraw.Professional.vdObjects;
    using VectorDraw.Professional.vdCommandLine;
    using VectorDraw.Professional.vdPrimaries;
    using VectorDraw.Serialize;
    using VectorDraw.Professional.Constants;
    using System.Runtime.InteropServices;
    using System.ComponentModel;


    [ClassInterface(ClassInterfaceType.None), Guid("8C8520E2-2C4A-44BD-8EC0-D9F6AA3A46A7")]
    [ComVisible(true), ComDefaultInterface(typeof(IvdProductGroup))]
    public abstract class vdProductGroup : vdFigure, IvdProxyFigure, IvdProductGroup
    {
        /// <summary>
        /// Maps child coordinates into the group's space; the Placement getter recreates it if it
        /// is ever null.
        /// </summary>
        private Matrix mworldmatrix = new Matrix();
        /// <summary>
        /// Children stored untransformed; the placement is only applied when drawing, bounding or
        /// exploding.
        /// </summary>
        private vdEntities mEntities = new vdEntities();

        public vdProductGroup() { }


        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(this.Placement, "Placement");
            serializer.Serialize(this.Entities, "Entities");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Base fields are tried first; returning false tells the deserializer the field name
            // is unknown here.
            if (base.DeSerialize(deserializer, fieldname, value))        return true;
            // Goes through the setter, so the stored matrix is a clone and a history entry is
            // added.
            if (fieldname == "Placement")                                this.Placement = (Matrix)value;
            else if (fieldname == "Entities")                            this.mEntities = (vdEntities)value;
            else                                                         return false;
            return true;
        }


        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            // On detach, children whose own Owner is null are disposed; every child is then
            // removed from the collection, including those with an owner.
            if (this.Owner == null)
            {
                this.Update();
                foreach (vdFigure item in this.Entities)
                {
                    if (item != null)
                    {
                        if (item.Owner == null)
                            item.Dispose();
                    }
                }
                Entities.RemoveAll();
            }
            else if (this.Document != null)
            {
                // When attached to a document, the group and each child get document defaults and
                // the collection is tied to that document.
                UtilsForOpen.EnsureFigureDocumentDefaults(this);
                this.Entities.SetUnRegisterDocument(this.Document);
                foreach(vdFigure ent in Entities)
                    UtilsForOpen.EnsureFigureDocumentDefaults(ent);
            }

        }

        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
        }

        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            this.mEntities.SetUnRegisterDocument(document);
        }



        public vdEntities Entities { get { return this.mEntities; } }

        public override Matrix ECSMatrix
        {
            // Returns a copy so callers cannot change the placement through the ECS matrix.
            get { return new Matrix(this.Placement); }
        }
        [Browsable(false)]
        public Matrix Placement
        {
            get
            {
                if (this.mworldmatrix == null)
                    this.mworldmatrix = new Matrix();
                return this.mworldmatrix;
            }
            set
            {
                // History is recorded before replacing; null resets to a new default matrix,
                // otherwise the value is cloned so the caller's matrix is not shared.
                this.AddHistory("Placement", value);
                if (value == null)
                    this.mworldmatrix = new Matrix();
                else
                    this.mworldmatrix = value.Clone() as Matrix;
            }
        }
        public override void Transformby(Matrix mat)
        {
            // Unit matrices are skipped, so no history entry or base work happens for no-op
            // transforms.
            if (mat.IsUnitMatrix())
                return;
            // The transform is composed into the placement, so the child entities themselves are
            // not modified.
            this.Placement *= mat;
            base.Transformby(mat);
        }


        public override Box BoundingBox
        {
            get
            {
                // A cheap check is made outside the lock and repeated inside, so concurrent
                // callers do not add the children's boxes twice.
                if (this.mBoundBox.IsEmpty && !this.mBoundBox.IsCalculated)
                {
                    lock (this)
                    {
                        if (this.mBoundBox.IsEmpty)
                        {
                            foreach (vdFigure figure in this.Entities)
                            {
                                // Deleted children are left out; the union is built in local space
                                // and then moved by the placement.
                                if (!figure.Deleted)
                                    this.mBoundBox.AddBox(figure.BoundingBox);
                            }
                            this.mBoundBox.TransformBy(this.Placement);
                        }
                        return this.mBoundBox;
                    }
                }
                return this.mBoundBox;
            }
        }
        public override void Update()
        {
            // Children are updated before the group so the base update sees their current state.
            this.mEntities.Update();
            base.Update();
        }
        


        public override vdEntities Explode()
        {
            // Works on clones, so the group is unchanged; the copies are moved into placement
            // coordinates.
            vdEntities entities = this.Entities.Clone();
            entities.Transformby(this.Placement);
            foreach (vdFigure item in entities)
            {
                // ByBlock colors are replaced with the group's pen color, so the copies do not
                // depend on the group for their color.
                if (item.PenColor.ByBlock)
                    item.PenColor = this.PenColor;
            }
            return entities;
        }






        [Browsable(false)]
        public override Draw3DFlagEnum Draw3DFlag
        {
            get { return Draw3DFlagEnum.DrawBase; }

        }
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                // Children are drawn only if the base reports Drawn; the push and pop limit the
                // placement to the children, while AfterDraw runs either way.
                if (base.Draw(render) == vdRender.DrawStatus.Drawn)
                {
                    render.PushMatrix(Placement);
                    ifcrender.DrawEntities(Entities, render);
                    render.PopMatrix();
                }
                this.AfterDraw(render);
                return render.StatusDraw;
            }

        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Matching an object to itself is skipped; a source that is not a group copies only
            // the base properties.
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            vdProductGroup group = _from as vdProductGroup;
            if (group == null)
                return;
            Placement = group.Placement.Clone() as Matrix;
            mEntities = group.mEntities.Clone();
        }


        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // Child lookups stop once the base has found the object or the group is deleted.
            if (args.IsObjectFound) return;
            if (Deleted) return;
            this.Entities.GetTableDependecies(args);
        }

        public override void Dispose()
        {
            base.Dispose();
            InternalSetOwner(null);

        }
    }
}
