// Replacement of the IFC toolkit: the database of IFC entities (registration, release, factory, units found on reading). Own code written from the callers in vdIFC; see README.
using System;
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    public enum ModelView { Ifc2x3CoordinationView, Ifc4ReferenceView }

    public partial class DatabaseIfc
    {
        readonly Dictionary<int, BaseClassIfc> mEntities = new Dictionary<int, BaseClassIfc>();
        /// <summary>Entities in ascending index order (the order they are written).</summary>
        readonly List<BaseClassIfc> mOrder = new List<BaseClassIfc>();
        int mNextIndex = 1;

        /// <summary>The schema named in the header of the file read (IFC2X3, IFC4...), or the one written.</summary>
        public string mFILE_SCHEMA = "";
        public BaseClassIfc.ReleaseVersion Release { get; private set; }
        public FactoryIfc Factory { get; private set; }
        /// <summary>The first project registered or read.</summary>
        public IfcProject Project { get; internal set; }
        /// <summary>Metres per length unit of the project read (1 when it has none).</summary>
        public double ScaleSI { get; private set; }

        /// <summary>An empty database, to read a file into.</summary>
        public DatabaseIfc() : this(false, ModelView.Ifc4ReferenceView) { }
        /// <summary>A database for the release of the view; generate creates the owner history at once instead of with the first rooted entity.</summary>
        public DatabaseIfc(bool generate, ModelView view)
        {
            Release = view == ModelView.Ifc2x3CoordinationView ? BaseClassIfc.ReleaseVersion.IFC2x3 : BaseClassIfc.ReleaseVersion.IFC4;
            mFILE_SCHEMA = Release == BaseClassIfc.ReleaseVersion.IFC2x3 ? "IFC2X3" : "IFC4";
            ScaleSI = 1;
            Factory = new FactoryIfc(this);
            if (generate)
                Factory.CreateOwnerHistory();
        }

        /// <summary>The entity #index, or null.</summary>
        public BaseClassIfc this[int index]
        {
            get
            {
                BaseClassIfc result;
                return mEntities.TryGetValue(index, out result) ? result : null;
            }
        }

        /// <summary>Registers the entity under the next free index; a rooted entity gets a global id and the owner history when it has none.</summary>
        public void appendObject(BaseClassIfc obj)
        {
            if (obj == null || (obj.Database == this && obj.Index > 0))
                return;
            obj.Database = this;
            obj.Index = mNextIndex++;
            mEntities[obj.Index] = obj;
            mOrder.Add(obj);
            IfcRoot root = obj as IfcRoot;
            if (root != null)
            {
                if (string.IsNullOrEmpty(root.GlobalId))
                    root.GlobalId = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
                if (root.OwnerHistory == null)
                    root.OwnerHistory = Factory.OwnerHistory;
            }
            if (Project == null)
                Project = obj as IfcProject;
        }

        /// <summary>After reading: the length scale and the angle unit from the project's units.</summary>
        void ReadUnits()
        {
            IfcUnitAssignment units = Project == null ? null : Project.UnitsInContext;
            if (units == null)
                return;
            foreach (IfcUnit unit in units.Units)
            {
                IfcNamedUnit named = unit as IfcNamedUnit;
                if (named == null)
                    continue;
                if (named.UnitType == IfcUnitEnum.LENGTHUNIT)
                    ScaleSI = named.getSIFactor();
                else if (named.UnitType == IfcUnitEnum.PLANEANGLEUNIT)
                    Factory.Options.AngleUnitsInRadians = Math.Abs(named.getSIFactor() - 1) < 1e-9;
            }
        }
    }

    public partial class FactoryOptions
    {
        /// <summary>True when plane angles are in radians (the IFC default); false for degrees or another conversion.</summary>
        public bool AngleUnitsInRadians { get; set; } = true;
    }

    /// <summary>Who and what writes the database: the owner history every rooted entity refers to.</summary>
    public partial class FactoryIfc
    {
        readonly DatabaseIfc mDatabase;
        IfcOwnerHistory mOwnerHistory;
        IfcApplication mApplication;

        internal FactoryIfc(DatabaseIfc db)
        {
            mDatabase = db;
            Person = new IfcPerson(null);
            Organization = new IfcOrganization(null) { Name = vdIFC.ConstIFCValues.ToolkitCompany };
            IfcOrganization developer = new IfcOrganization(null) { Name = vdIFC.ConstIFCValues.ToolkitCompany };
            System.Reflection.AssemblyName assembly = typeof(FactoryIfc).Assembly.GetName();
            mApplication = new IfcApplication(null) { ApplicationDeveloper = developer, Version = assembly.Version.ToString(), ApplicationFullName = vdIFC.ConstIFCValues.ToolkitName, ApplicationIdentifier = assembly.Name };
        }

        public FactoryOptions Options { get; } = new FactoryOptions();
        public IfcPerson Person { get; private set; }
        public IfcOrganization Organization { get; private set; }
        public string ApplicationFullName
        {
            get { return mApplication.ApplicationFullName; }
            set { mApplication.ApplicationFullName = value; }
        }

        /// <summary>The owner history of the entities created, with its person, organization and application (created and registered on first use).</summary>
        internal IfcOwnerHistory OwnerHistory { get { return mOwnerHistory ?? CreateOwnerHistory(); } }
        internal IfcOwnerHistory CreateOwnerHistory()
        {
            mOwnerHistory = new IfcOwnerHistory(mDatabase);
            mOwnerHistory.OwningUser = new IfcPersonAndOrganization(mDatabase) { ThePerson = Person, TheOrganization = Organization };
            mOwnerHistory.OwningApplication = mApplication;
            mOwnerHistory.CreationDate = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            mDatabase.appendObject(Person);
            mDatabase.appendObject(Organization);
            mDatabase.appendObject(mApplication);
            mDatabase.appendObject(mApplication.ApplicationDeveloper);
            return mOwnerHistory;
        }

        /// <summary>After reading: takes person, organization and application from the given owner history.</summary>
        internal void ReadFrom(IfcOwnerHistory history)
        {
            if (history == null)
                return;
            IfcPersonAndOrganization user = history.OwningUser;
            if (user != null && user.ThePerson != null)
                Person = user.ThePerson;
            if (user != null && user.TheOrganization != null)
                Organization = user.TheOrganization;
            if (history.OwningApplication != null)
                mApplication = history.OwningApplication;
            mOwnerHistory = history;
        }
    }
}
