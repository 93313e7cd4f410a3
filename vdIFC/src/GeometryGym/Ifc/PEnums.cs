/*
 * Declares the IFC property-set enumerations in GeometryGym.Ifc, and in vdIFC a constants class
 * plus the interfaces that describe the IFC object model exposed to .NET and COM callers. There is
 * no executable code here, only type shapes. The interfaces form a containment chain: the document
 * exposes a Project, the project exposes a Site and a Sites collection, a site exposes Buildings
 * and Products, a building exposes BuildingStoreys, and a storey exposes Products. Most of these
 * objects also carry a global id, visibility and a PropertiesGroup. The Sites, Buildings,
 * BuildingStoreys and PropertiesGroup collections each offer Add by object, Add by name, FindName
 * and RemoveAll.
 */
using System;
using System.IO;
using System.Collections.Generic;
using VectorDraw.Professional.VectorObjects;
using VectorDraw.Serialize;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.ComponentModel;
using VectorDraw.Professional.Components;
using VectorDraw.Render;
using System.Drawing;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.ObjInspector;
using VectorDraw.SolidModel;
using GeometryGym.Ifc;
using VectorDraw.Geometry.Utility;
using System.Windows.Forms;
using VectorDraw.Professional.vdColors;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Actions;
using VectorDraw.Professional.TXTypes;
using VectorDraw.Professional.Constants;
using SortPropertyHash = System.Collections.Generic.Dictionary<string, VectorDraw.Professional.vdCollections.vdXProperty>;
using System.Collections;
using GPS = VectorDraw.Geometry.GPS;

namespace GeometryGym.Ifc
{
    /// <summary>
    /// Most property enumerations here end with the fallback members OTHER, NOTKNOWN and UNSET
    /// after their specific values. Members take implicit integer values from zero in declaration
    /// order, so inserting a member renumbers every member after it. Any stored integer form of
    /// these values would then change meaning.
    /// </summary>
    internal enum PEnum_AirTerminalMountingType
    {
        SURFACE, FLATFLUSH, LAYIN,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AirTerminalShape
    {
        ROUND, RECTANGULAR, SQUARE, SLOT,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AssemblyPlace
    {
        FACTORY, OFFSITE, SITE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AssetAccountingType
    {
        FIXED, NONFIXED,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AssetInsuranceType
    {
        PERSONAL, REAL,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AssetTaxType
    {
        CAPITALISED, EXPENSED,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualAmplifierType
    {
        FIXED, VARIABLE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualCameraType
    {
        PHOTO, VIDEO, AUDIOVIDEO,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualDisplayTouchScreen
    {
        SINGLETOUCH, MULTITOUCH, NONE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualDisplayType
    {
        CRT, DLP, LCD, LED, PLASMA,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualPlayerType
    {
        AUDIO, VIDEO,
        OTHER, NOTKNOWN, UNSET
    }
    /// <summary>
    /// This enumeration has only the three fallback members, so any value it holds is OTHER,
    /// NOTKNOWN or UNSET.
    /// </summary>
    internal enum PEnum_AudioVisualProjectorType
    {
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualReceiverType
    {
        AUDIO, AUDIOVIDEO,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualSpeakerMounting
    {
        FREESTANDING, CEILING, WALL, OUTDOOR,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualSpeakerType
    {
        FULLRANGE, MIDRANGE, WOOFER, TWEETER, COAXIAL,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_AudioVisualTunerType
    {
        AUDIO, VIDEO,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_BoilerOperatingMode
    {
        FIXED, TWOSTEP, MODULATING,
        OTHER, NOTKNOWN, UNSET
    }
    /// <summary>
    /// Underscored names such as PHASE_L1 are ordinary identifiers. The underscore is part of the
    /// member name and does not separate words in any parsing shown here.
    /// </summary>
    internal enum PEnum_ConductorFunctionEnum
    {
        PHASE_L1, PHASE_L2, PHASE_L3, NEUTRAL, PROTECTIVEEARTH, PROTECTIVEEARTHNEUTRAL,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_DistributionPortElectricalType
    {
        ACPLUG, DCPLUG, COAXIAL, CRIMP, RJ, RADIO, DIN, DSUB, DVI, EIAJ, HDMI, RCA, SOCKET, TRS, USB, XLR,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_DistributionPortGender
    {
        MALE, FEMALE,
        OTHER, NOTKNOWN, UNSET
    }
    /// <summary>
    /// This enumeration ends with OTHER, NONE, USERDEFINED and NOTDEFINED rather than the OTHER,
    /// NOTKNOWN, UNSET group. Code that tests for the common fallback names does not match this
    /// type.
    /// </summary>
    internal enum PEnum_DuctConnectionType
    {
        BEADEDSLEEVE, COMPRESSION, CRIMP, DRAWBAND, DRIVESLIP, FLANGED, OUTSIDESLEEVE, SLIPON, SOLDERED, SSLIP, STANDINGSEAM, SWEDGE, WELDED,
        OTHER, NONE, USERDEFINED, NOTDEFINED
    }
    internal enum PEnum_ElectricActuatorType
    {
        MOTORDRIVE, MAGNETIC,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_ElementStatus
    {
        NEW, EXISTING, DEMOLISH, TEMPORARY,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_EnergySource
    {
        COAL, COAL_PULVERIZED, ELECTRICITY, GAS, OIL, PROPANE, WOOD, WOOD_CHIP, WOOD_PELLET, WOOD_PULVERIZED,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_FailPosition
    {
        FAILOPEN, FAILCLOSED,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_HeatTransferType
    {
        SENSIBLE, LATENT,
        OTHER, NOTKNOWN, UNSET
    }
    /// <summary>
    /// LifeCyclePhase has no OTHER member and ends with only USERDEFINED and NOTDEFINED. Its
    /// specific members take values 0 to 21, so USERDEFINED is 22 and NOTDEFINED is 23.
    /// </summary>
    internal enum PEnum_LifeCyclePhase
    {
        ACQUISITION, CRADLETOSITE, DECONSTRUCTION, DISPOSAL, DISPOSALTRANSPORT, GROWTH, INSTALLATION, MAINTENANCE, MANUFACTURE, OCCUPANCY, OPERATION, PROCUREMENT, 
        PRODUCTION, PRODUCTIONTRANSPORT, RECOVERY, REFURBISHMENT, REPAIR, REPLACEMENT, TRANSPORT, USAGE, WASTE, WHOLELIFECYCLE, 
        USERDEFINED, NOTDEFINED
    }
    internal enum PEnum_LightFixtureMountingType
    {
        CABLESPANNED, FREESTANDING, POLE_SIDE, POLE_TOP, RECESSED, SURFACE, SUSPENDED, TRACKMOUNTED,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_LightFixturePlacingType
    {
        CEILING, FLOOR, FURNITURE, POLE, WALL,
        OTHER, NOTKNOWN, UNSET
    }
    /// <summary>
    /// Like the duct connection enumeration, this one uses the OTHER, NONE, USERDEFINED, NOTDEFINED
    /// fallback group instead of OTHER, NOTKNOWN, UNSET.
    /// </summary>
    internal enum PEnum_PipeEndStyleTreatment
    {
        BRAZED, COMPRESSION, GROOVED, OUTSIDESLEEVE, SOLDERED, SWEDGE, THREADED, WELDED,
        OTHER, NONE, USERDEFINED, NOTDEFINED
    }
    internal enum PEnum_PipeFittingJunctionType
    {
        TEE, CROSS,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_PropertyAgreementType
    {
        ASSIGNMENT, LEASE, TENANT,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_PumpBaseType
    {
        FRAME, BASE, NONE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_PumpDriveConnectionType
    {
        DIRECTDRIVE, BELTDRIVE, COUPLING,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_ReinforcementBarAllocationType
    {
        SINGLE, DOUBLE, ALTERNATE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_SpaceHeaterConvectorType
    {
        FORCED, NATURAL,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_SpaceHeaterHeatTransferDimension
    {
        POINT, PATH, SURFACE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_SpaceHeaterHeatTransferMedium
    {
        WATER, STEAM,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_SpaceHeaterPlacementType
    {
        BASEBOARD, TOWELWARMER, SUSPENDED, WALL,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_SpaceHeaterRadiatorType
    {
        FINNEDTUBE, PANEL, SECTIONAL, TUBULAR,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_SpaceHeaterTemperatureClassification
    {
        LOWTEMPERATURE, HIGHTEMPERATURE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_ValveMechanism
    {
        BALL, BUTTERFLY, CONFIGUREDGATE, GLAND, GLOBE, LUBRICATEDPLUG, NEEDLE, PARALLELSLIDE, PLUG, WEDGEGATE,
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_ValveOperation
    {
        DROPWEIGHT, FLOAT, HYDRAULIC, LEVER, LOCKSHIELD, MOTORIZED, PNEUMATIC, SOLENOID, SPRING, THERMOSTATIC, WHEEL, 
        OTHER, NOTKNOWN, UNSET
    }
    internal enum PEnum_ValvePattern
    {
        /// <summary>
        /// Members such as ANGLED_2_PORT keep the digit inside the identifier, because a C#
        /// identifier cannot begin with a digit.
        /// </summary>
        SINGLEPORT, ANGLED_2_PORT, STRAIGHT_2_PORT, STRAIGHT_3_PORT, CROSSOVER_4_PORT,
        OTHER, NOTKNOWN, UNSET
    }
    /// <summary>
    /// The four release members take values 0 to 3 in order. This type is separate from the public
    /// IFCVersionEnum in the vdIFC namespace, which has only two members, so no value of one
    /// converts to the other by cast without an explicit mapping.
    /// </summary>
    internal enum ReleaseVersion
    {
        IFC2x3, IFC4, IFC4A1, IFC4A2
    }
}
namespace vdIFC
{
    /// <summary>
    /// Both fields are const, so each use is replaced by the literal at compile time. Changing a
    /// value requires rebuilding the code that reads it.
    /// </summary>
    internal static class ConstIFCValues
    {
        public const string ToolkitName = "VectorDraw Read Write IFC(Industry Foundation Class) files";
        public const string ToolkitCompany = "VectorDraw";
    }
    /// <summary>
    /// Names two alternative mesh representations as an internal enumeration. The first member is
    /// the default value zero.
    /// </summary>
    internal enum IFCPolyFaceTypeEnum { TriangulatedFaceSet, IfcFacetedBrep }
    /// <summary>
    /// The Guid fixes the COM identity of the interface. For COM clients bound to an interface,
    /// member order defines the slot layout, so changing the Guid, reordering members or inserting
    /// members breaks those clients. This applies to every Guid-marked interface below.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("F99D1EC9-0A0A-41A9-8EDE-F564BD3290D4")]
    public interface IIFCDocument
    {
        /// <summary>
        /// Browsable(false) hides this back-reference from property grids, so inspecting any
        /// derived object does not expand the whole owning document.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        vdIFCDocument IFCDocument { get; }
    };
    /// <summary>
    /// Enum values cross to COM as integers, so Metre is 0 and Inch is 4. Reordering these members
    /// changes the number a COM caller must pass. The document's LUnits property and the
    /// destination argument of ConvertToUnit use this type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum LengthUnits { Metre, Centimetre, Millimetre, Foot, Inch };
    /// <summary>
    /// This public version choice is the type of IvdIFCExportProperties.IFCVersion. IFC3 is 0 and
    /// IFC4 is 1.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum IFCVersionEnum { IFC3, IFC4 }
    /// <summary>
    /// Declares no members of its own. It bundles the document back-reference with the two clone
    /// contracts, so every collection and model object can be treated through one type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("3C0E6A52-8D47-4F1B-9B2E-71A5D0C4E9F3")]
    public interface IvdIFCBaseObject : IIFCDocument, IClonable, System.ICloneable
    {
    };
    /// <summary>
    /// The getter-only IFCGlobalId here pairs with the internal ISetIFCGlobalId below. Callers
    /// outside the assembly can read an id, but only this assembly can assign one through the
    /// internal interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("8084B9F5-EFC6-4A1B-A007-1E7A64503B71")]
    public interface IIFCGlobalId
    {
        string IFCGlobalId { get; }
        bool Visible { get; set; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
        /// <summary>
        /// Returns a vdEntities collection, and the checkVisibility flag is passed by the caller.
        /// The flag's effect is left to each implementer.
        /// </summary>
        vdEntities GetAllEntities(bool checkVisibility);
    };
    /// <summary>
    /// Because this interface is internal and derives from the public one, an implementing class
    /// can expose the id read-only while still accepting SetIFCGlobalId from inside the assembly.
    /// </summary>
    internal interface ISetIFCGlobalId : IIFCGlobalId
    {
        void SetIFCGlobalId(string globalid);
    }
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("1832E31A-60E0-41E8-A9FF-6B229FCEC9E9")]
    public interface INamedObject
    {
        string Name { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
    };
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("F5EFB7C4-9D62-4B7A-96DA-E2418D3526DD")]
    public interface IToPolyface
    {
        /// <summary>
        /// arcsamples is an int sample count supplied by the caller. IvdIFCRenderProperties also
        /// carries an int ArcSamples value of the same kind.
        /// </summary>
        vdPolyface ToMesh(int arcsamples);
    };
    /// <summary>
    /// The address is cloneable and holds free text fields plus one GPS position. AddressLines is a
    /// StringArray, so several lines are stored under one property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("F87EC5B8-0579-49AF-A2F6-4E8D23D532B4")]
    public interface IvdAddress : IClonable, System.ICloneable
    {
        string InternalLocation { get; set; }
        StringArray AddressLines { get; set; }
        string PostalBox { get; set; }
        string Town { get; set; }
        string Region { get; set; }
        string PostalCode { get; set; }
        string Country { get; set; }
        /// <summary>
        /// Uses the GPS alias declared at the top of the file, so this is the GPS_POSITION type
        /// from VectorDraw.Geometry.GPS.
        /// </summary>
        GPS.GPS_POSITION GPSLocation { get; set; }
    }
    /// <summary>
    /// Name, LongName and Description repeat the members inherited from INamedObject. One public
    /// implementation on the class satisfies both declarations. This interface does not derive from
    /// IIFCGlobalId, so its IFCGlobalId, Visible and PropertiesGroup are declared directly.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("2E6F1819-425E-4292-B0B9-6C570B843194")]
    public interface IvdIFCBuilding : IIFCDocument, VectorDraw.Serialize.IvdDeleted, INamedObject, IClonable, System.ICloneable, IvdIFCBaseObject, VectorDraw.Professional.UndoRedo.IUpdate
    {
        vdIFCBuildingStoreys BuildingStoreys { get; }
        Box GetBoundingBox(); 
        void Update(); 
        /// <summary>
        /// Elevation is get-only on the building, storey, site, project and document interfaces
        /// alike. Code that depends on it cannot set it through these interfaces.
        /// </summary>
        double Elevation { get; }
        void Transformby(Matrix mat); 
        bool Deleted { get; set; }
        string Name { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
        string IFCGlobalId { get; }
        bool Visible { get; set; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
    };
    /// <summary>
    /// The storey, unlike the building, derives from IIFCGlobalId, so a storey can be returned
    /// where an IIFCGlobalId is expected, such as from IvdIFCDocument.GetObjectFromGlobalId.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("AA519989-8624-46AF-8699-699F53D0EDA8")]
    public interface IvdIFCBuildingStorey : IIFCDocument, VectorDraw.Serialize.IvdDeleted, INamedObject, IClonable, System.ICloneable, IvdIFCBaseObject, VectorDraw.Professional.UndoRedo.IUpdate, IIFCGlobalId
    {
        vdIFCProducts Products { get; }
        Box GetBoundingBox(); 
        void Update(); 
        double Elevation { get; }
        void Transformby(Matrix mat);
        bool Deleted { get; set; }
        string Name { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
        string IFCGlobalId { get; }
        bool Visible { get; set; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
    };
    /// <summary>
    /// Active is get-only, so nothing on this interface changes the active storey. The two Add
    /// overloads differ in result: Add(obj) reports success as a bool, while Add(name) returns the
    /// storey it yields.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("6A3DB79A-B536-451E-B43D-CEDFFF39DA6B")]
    public interface IvdIFCBuildingStoreys : IIFCDocument, System.Collections.IEnumerable, IClonable, System.ICloneable, IvdIFCBaseObject
    {
        vdIFCBuildingStorey Active { get; }
        vdIFCBuildingStorey this[int index] { get; }
        int Count { get; }
        bool Add(vdIFCBuildingStorey obj);
        vdIFCBuildingStorey Add(string name); 
        vdIFCBuildingStorey FindName(string name); 
        void RemoveAll();
    };
    /// <summary>
    /// This has the same shape as the storey collection, one level up, with an Active building,
    /// index access, Count, two Add forms, FindName and RemoveAll.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("38BF481E-B076-45D7-AB4D-168C029F3970")]
    public interface IvdIFCBuildings : IIFCDocument, System.Collections.IEnumerable, IClonable, System.ICloneable, IvdIFCBaseObject
    {
        vdIFCBuilding Active { get; }
        vdIFCBuilding this[int index] { get; }
        int Count { get; }
        bool Add(vdIFCBuilding obj);
        vdIFCBuilding Add(string name); 
        vdIFCBuilding FindName(string name); 
        void RemoveAll();
    };
    /// <summary>
    /// The IFC document is itself a VectorDraw figure through IvdFigure, while Document reaches the
    /// hosting vdDocument. GetObjectFromGlobalId resolves an id string to any object typed as
    /// IIFCGlobalId.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("65ECCD98-1D36-47E9-8C6C-DDB6C59C9BB2")]
    public interface IvdIFCDocument : IvdFigure
    {
        string IFCFileName { get; }
        vdIFCRenderProperties RenderProperties { get; }
        double Elevation { get; }
        vdIFCProject Project { get; }
        vdDocument Document { get; }
        IIFCGlobalId GetObjectFromGlobalId(string id); 
        LengthUnits LUnits { get; }
        double ConvertToUnit(double value, LengthUnits destination);
        VectorDraw.Professional.Components.vdDocumentComponent ToVDFComponent(); 
        /// <summary>
        /// The compress flag is chosen by the caller, and the result is typed as object, so callers
        /// must cast it to whatever the implementation returns.
        /// </summary>
        object ToVDFStreamData(bool compress);
    };
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("FB635A54-F817-420B-95D5-574D34F6ECC8")]
    public interface IvdIFCExportProperties
    {
        IFCVersionEnum IFCVersion { get; set; }
    };
    /// <summary>
    /// A product is both a product group, with Entities and a Placement matrix from
    /// IvdProductGroup, and an IIFCGlobalId. The repeated members here are satisfied by the same
    /// implementations as the inherited ones.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("8F674310-8F58-4C17-AE2D-87B0389DDBCB")]
    public interface IvdIFCProduct : IIFCDocument, IvdProductGroup, IIFCGlobalId
    {
        string Description { get; set; }
        string IFCType { get; set; }
        string Name { get; set; }
        vdEntities Entities { get; }
        Matrix Placement { get; set; }
        string IFCGlobalId { get; }
        bool Visible { get; set; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
    };
    /// <summary>
    /// Besides its own indexer and Add, this collection takes on the generic VectorDraw collection
    /// contracts. Unlike sites or buildings, it has no Active item, no Add by name and no FindName.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("3AAB7A04-A43F-422A-97D1-5489936AEB4D")]
    public interface IvdIFCProducts : IIFCDocument, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, VectorDraw.Generics.IItemTypeCollection, IvdClearEraseItems, IClonable, System.ICloneable, IvdIFCBaseObject
    {
        vdIFCProduct this[int index] { get; }
        int Count { get; }
        bool Add(vdIFCProduct obj);
        void RemoveAll();
    };
    /// <summary>
    /// The project exposes both a single Site and a Sites collection. TrueNorth is a settable
    /// Vector, and Units gives the project's unit table.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("9963FC5D-5471-42C8-98B1-3BFBE950E357")]
    public interface IvdIFCProject : IIFCDocument, IClonable, System.ICloneable, INamedObject, IvdIFCBaseObject, IIFCGlobalId
    {
        Vector TrueNorth { get; set; }
        string ApplicationName { get; set; }
        string OrganizationName { get; set; }
        string PersonName { get; set; }
        vdIFCUnits Units { get; }
        string Phase { get; set; }
        vdIFCSite Site { get; }
        vdIFCSites Sites { get; }
        Box GetBoundingBox(); 
        double Elevation { get; }
        void Update(); 
        string Name { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
        string IFCGlobalId { get; }
        bool Visible { get; set; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
    }
    /// <summary>
    /// A named property set that wraps a vdXProperties collection and can be flagged Deleted.
    /// Instances are held by IvdIFCPropertiesGroup, whose FindName and Add(name) work by the Name
    /// declared here.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("D4ED2EA3-3B5D-4E08-A5F2-3A7BD6F29AC3")]
    public interface IvdIFCProperties : IIFCDocument, System.Collections.IEnumerable, VectorDraw.Serialize.IvdDeleted, INamedObject, IClonable, System.ICloneable, IvdIFCBaseObject
    {
        vdXProperties Properties { get; }
        bool Deleted { get; set; }
        string Name { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
    }
    /// <summary>
    /// Groups property sets by name. Add(name) returns a vdIFCProperties, and FindName looks one up
    /// by the same name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("FE9482A5-99F7-43AC-BAD4-567DE2CD7636")]
    public interface IvdIFCPropertiesGroup : IIFCDocument, System.Collections.IEnumerable, IClonable, System.ICloneable, IvdIFCBaseObject
    {
        vdIFCProperties this[int index] { get; }
        int Count { get; }
        bool Add(vdIFCProperties obj);
        vdIFCProperties Add(string name); 
        vdIFCProperties FindName(string name); 
        void RemoveAll();
    };
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("B9C64CD4-A62C-4DEB-A4F3-0AD062611B24")]
    public interface IvdIFCRenderProperties
    {
        /// <summary>
        /// These are display settings kept per IFC document, including an edge effect flag from the
        /// render globals and separate colours for windows and spaces.
        /// </summary>
        vdRenderGlobalProperties.EdgeEffectFlag EdgeEffect { get; set; }
        System.Drawing.Color IFCWindowColor { get; set; }
        System.Drawing.Color IFCSpaceColor { get; set; }
        int ArcSamples { get; set; }
        /// <summary>
        /// SelectionFlag is a type nested in the vdIFCRenderProperties class, so its members are
        /// reached through that class name.
        /// </summary>
        vdIFCRenderProperties.SelectionFlag SelectionMode { get; set; }
    };
    /// <summary>
    /// The site holds both Products directly and Buildings, so products can sit at site level as
    /// well as under a building storey. Address uses the concrete vdAddress class rather than the
    /// IvdAddress interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("83E7FE37-59F3-406C-9CFD-482B079AB30D")]
    public interface IvdIFCSite : IIFCDocument, IClonable, System.ICloneable, INamedObject, IvdIFCBaseObject, IIFCGlobalId, VectorDraw.Serialize.IvdDeleted
    {
        vdAddress Address { get; set; }
        vdIFCProducts Products { get; }
        vdIFCBuildings Buildings { get; }
        Box GetBoundingBox(); 
        double Elevation { get; }
        void Update(); 
        string Name { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
        string IFCGlobalId { get; }
        bool Visible { get; set; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
        bool Deleted { get; set; }
    };
    /// <summary>
    /// This collection has the same Active, index, Add, FindName and RemoveAll shape as the
    /// building and storey collections.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("F157DFD2-A682-40D0-959F-16CE1FA61FFF")]
    public interface IvdIFCSites : IIFCDocument, System.Collections.IEnumerable, IClonable, System.ICloneable, IvdIFCBaseObject
    {
        vdIFCSite Active { get; }
        vdIFCSite this[int index] { get; }
        int Count { get; }
        bool Add(vdIFCSite obj);
        vdIFCSite Add(string name); 
        vdIFCSite FindName(string name);
        void RemoveAll();
    }
    /// <summary>
    /// Neither unit interface carries ComVisible or Guid attributes, unlike the model interfaces
    /// around it. UnitType is read-only, while BaseUnitName and UnitScale can be changed after
    /// creation.
    /// </summary>
    public interface IvdIFCUnit
    {
        UnitTypeEnum UnitType { get; }
        string BaseUnitName { get; set; }
        double UnitScale { get; set; }
    }
    public interface IvdIFCUnits
    {
        int Count { get; }
        vdIFCUnit this[int index] { get; }
        /// <summary>
        /// Creates and returns the new unit from its three values in one call. This is the only way
        /// to add a unit declared on this interface.
        /// </summary>
        vdIFCUnit AddItem(UnitTypeEnum unitType, string baseUnitName, double unitScale); 
        void RemoveAll();
    }
    /// <summary>
    /// An internal generic form of the named-collection contract. Rename takes the object and its
    /// new name. Being internal, it is not part of the public or COM surface.
    /// </summary>
    internal interface IvdNamedTable<T>
    {
        bool Rename(T obj, string newName); 
        bool Add(T obj);
        T Add(string name); 
        int Count { get; } 
        T this[int index] { get; } 
        T FindName(string name);
    }
    /// <summary>
    /// Pairs an entity list with a Placement matrix. IvdIFCProduct and IvdIFCProducts build on this
    /// shape.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("46A4087F-36EB-4AF7-BCAF-93EAB039F44E")]
    public interface IvdProductGroup : IvdFigure
    {
        vdEntities Entities { get; }
        Matrix Placement { get; set; }
    };
    /// <summary>
    /// Combines section curves with a Path of curves between StartParam and EndParam, under a
    /// Placement matrix. The `new` on ToMesh hides IToPolyface.ToMesh with the same signature, so
    /// one implementation can serve both declarations.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("6B1B360D-3A93-455D-9BB8-950FA94C3EFA")]
    public interface IvdSectionPath : IvdFigure, IToPolyface
    {
        bool CoverTopFaces { get; set; }
        double StartParam { get; set; }
        double EndParam { get; set; }
        Matrix Placement { get; set; }
        vdPolyCurves Sections { get; set; }
        new vdPolyface ToMesh(int arcsamples); 
        vdCurves Path { get; set; }
    }
    /// <summary>
    /// Shares the section members of IvdSectionPath but replaces Path with an Axis direction and an
    /// AxisOrigin point. ToMesh again hides the IToPolyface declaration.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("EE40A82F-D1DD-479A-886E-1D1505DD4F43")]
    public interface IvdSectionRevolved : IvdFigure, IToPolyface
    {
        bool CoverTopFaces { get; set; }
        double StartParam { get; set; }
        double EndParam { get; set; }
        Matrix Placement { get; set; }
        vdPolyCurves Sections { get; set; }
        new vdPolyface ToMesh(int arcsamples); 
        Vector Axis { get; set; }
        gPoint AxisOrigin { get; set; }
    }
    /// <summary>
    /// Extends a VectorDraw extended property with read-only unit data. ReferenceUnit links the
    /// quantity to a vdIFCUnit of the kind held in IvdIFCUnits.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("4B07AEAF-FD36-46CA-844C-8C5AA18462CE")]
    public interface IvdXPropertyIFCQuantity : IvdXProperty
    {
        UnitTypeEnum UnitType { get; }
        double UnitScale { get; }
        vdIFCUnit ReferenceUnit { get; }
    }
}
