// Replacement of the IFC toolkit: owner history, person, organization, application and postal address. Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    public partial class IfcPerson : BaseClassIfc
    {
        internal IfcPerson() { }
        internal IfcPerson(DatabaseIfc db) : base(db) { }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        /// <summary>Given and family names joined by a space.</summary>
        public string Name { get { return ((GivenName ?? "") + " " + (FamilyName ?? "")).Trim(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // Identification, middle names, titles, roles and addresses of the IFC entity are not
            // kept here and are written empty.
            return new[] { "", "FamilyName", "GivenName", "", "", "", "", "" };
        }
    }

    public partial class IfcOrganization : BaseClassIfc
    {
        internal IfcOrganization() { }
        internal IfcOrganization(DatabaseIfc db) : base(db) { }
        public string Name { get; set; }
        /// <summary>
        /// Of the IFC entity's attributes only the name is kept; identification, description, roles
        /// and addresses are written empty.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", "Name", "", "", "" }; }
    }

    public partial class IfcPersonAndOrganization : BaseClassIfc
    {
        internal IfcPersonAndOrganization() { }
        internal IfcPersonAndOrganization(DatabaseIfc db) : base(db) { }
        public IfcPerson ThePerson { get; set; }
        public IfcOrganization TheOrganization { get; set; }
        /// <summary>
        /// The roles of the IFC entity are not kept and are written empty.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "ThePerson", "TheOrganization", "" }; }
    }

    public partial class IfcApplication : BaseClassIfc
    {
        internal IfcApplication() { }
        internal IfcApplication(DatabaseIfc db) : base(db) { }
        public IfcOrganization ApplicationDeveloper { get; set; }
        public string Version { get; set; }
        public string ApplicationFullName { get; set; }
        public string ApplicationIdentifier { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return new[] { "ApplicationDeveloper", "Version", "ApplicationFullName", "ApplicationIdentifier" };
        }
    }

    /// <summary>Who created the entities, with which application, when (seconds since 1970). Written with change action ADDED.</summary>
    public partial class IfcOwnerHistory : BaseClassIfc
    {
        internal IfcOwnerHistory() { }
        internal IfcOwnerHistory(DatabaseIfc db) : base(db) { }
        public IfcPersonAndOrganization OwningUser { get; set; }
        public IfcApplication OwningApplication { get; set; }
        public int CreationDate { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // State, last modified date, and last modifying user and application of the IFC entity
            // are not kept and are written empty.
            return new[] { "OwningUser", "OwningApplication", "", ".ADDED.", "", "", "", "CreationDate" };
        }
    }

    public partial class IfcPostalAddress : BaseClassIfc
    {
        internal string mInternalLocation, mPostalBox, mTown, mRegion, mPostalCode, mCountry;
        internal List<string> mAddressLines = new List<string>();
        internal IfcPostalAddress() { }
        public IfcPostalAddress(DatabaseIfc db) : base(db) { }
        /// <summary>A copy of the address in the database.</summary>
        public IfcPostalAddress(DatabaseIfc db, IfcPostalAddress address) : base(db)
        {
            mInternalLocation = address.mInternalLocation;
            mAddressLines = new List<string>(address.mAddressLines);
            mPostalBox = address.mPostalBox;
            mTown = address.mTown;
            mRegion = address.mRegion;
            mPostalCode = address.mPostalCode;
            mCountry = address.mCountry;
        }
        public string InternalLocation { get { return mInternalLocation; } }
        public List<string> AddressLines { get { return mAddressLines; } }
        public string PostalBox { get { return mPostalBox; } }
        public string Town { get { return mTown; } }
        public string Region { get { return mRegion; } }
        public string PostalCode { get { return mPostalCode; } }
        public string Country { get { return mCountry; } }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return new[] { "", "", "", "mInternalLocation", "mAddressLines", "mPostalBox", "mTown", "mRegion", "mPostalCode", "mCountry" };
        }
    }
}
