/*
 * Holds an IFC model as one VectorDraw figure: a project of sites, buildings, storeys and
 * products, each product carrying drawable entities. Open reads a file through the GeometryGym
 * database and walks sites, buildings and storeys. A Decomposed dictionary shared by all of its
 * passes records every IFC product already handled, so later and wider passes skip it.
 * ReadIFCProduct builds each product's geometry, merging decomposed parts and cutting openings.
 * Save walks the same tree the other way, drawing each product through an ifcrender to build its
 * IFC representation; for a non-IFC extension it instead writes a VectorDraw document built by
 * ToVDFComponent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml.Serialization;
using VectorDraw.Geometry;
using VectorDraw.Serialize;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdPrimaries;
using System.IO;
using VectorDraw.Generics;
using VectorDraw.Professional.Constants;
using System.Drawing.Design;
using VectorDraw.Professional.Dialogs;
using VectorDraw.Professional.Components;
using VectorDraw.Geometry.GPS;
using VectorDraw.Render;

namespace vdIFC
{
	/// <summary>
	/// Exposed to COM only through IvdIFCDocument, with no generated class interface; the fixed
	/// Guid keeps its COM identity the same from build to build.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdIFCDocument))]
	[Guid("652D8F74-FC31-4666-B4E4-EF0C56DA9112")]
	public sealed class vdIFCDocument : vdFigure, IvdProxyFigure, IvdIFCDocument
	{
		/// <summary>
		/// One instance shared by all documents, created when the type is first used.
		/// </summary>
		public static readonly IFCGlobals globals = new IFCGlobals();

		/// <summary>
		/// GlobalIdTable maps id to item and GlobalIdByItem maps item back to the id it was
		/// registered under; both must be updated together so each item appears at most once and
		/// each id at most once.
		/// </summary>
		internal Dictionary<string, IIFCGlobalId> GlobalIdTable = new Dictionary<string, IIFCGlobalId>();
		/// <summary>
		/// Reverse map. RemoveGlobalIdTable reads it to find the key an item was stored under,
		/// since the item's current IFCGlobalId may differ from that key by now.
		/// </summary>
		internal Dictionary<IIFCGlobalId, string> GlobalIdByItem = new Dictionary<IIFCGlobalId, string>();
		/// <summary>
		/// Its Document becomes this figure's unregistered document in the constructor, so a new
		/// figure already has a document before it is placed in another one.
		/// </summary>
		private vdDocumentComponent documentComponent = new vdDocumentComponent();
		private vdIFCRenderProperties mRenderProperties = new vdIFCRenderProperties();
		private vdIFCProject mproject = new vdIFCProject();
		private string mIfcFileName = "IFCDocument";
		/// <summary>
		/// Value read from the "Placement" field on load; OnDocumentSelected applies it once to
		/// every entity and then clears it.
		/// </summary>
		private Matrix mworldmatrix;
		/// <summary>
		/// Schema string of the last file read by Open; empty until then.
		/// </summary>
		private string mFILE_SCHEMA = "";
		/// <summary>
		/// Import flags; ReadIFCProduct checks its DecomposeOpenings bit.
		/// </summary>
		internal vdFileProperties.IFCImportPropertiesFlags mIFCImportProperties;

		/// <summary>
		/// Removes an item only when both maps agree: the id it was stored under must still map
		/// back to this very object. Returns false for null, for an unregistered item, or when that
		/// id now belongs to another object, and in all of these cases leaves both maps untouched.
		/// </summary>
		internal bool RemoveGlobalIdTable(IIFCGlobalId item)
		{
			if (item == null)
				return false;
			if (GlobalIdByItem.ContainsKey(item))
			{
				string id = GlobalIdByItem[item];
				if (GlobalIdTable.ContainsKey(id))
				{
					var ret = GlobalIdTable[id];
					if (object.ReferenceEquals(ret, item))
					{
						GlobalIdTable.Remove(id);
						GlobalIdByItem.Remove(item);
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Registers an item under its current IFCGlobalId and keeps the two maps one-to-one. A new
		/// item whose id is free is added to both maps. A new item whose id is taken gets
		/// SetIFCGlobalId("") and is not added here. A registered item whose id has changed is
		/// moved from its old key to the new one.
		/// </summary>
		internal void AddToGlobalIdTable(IIFCGlobalId item)
		{
			if (item == null)
				return;
			string id = item.IFCGlobalId;
			if (!GlobalIdByItem.ContainsKey(item))
			{
				if (!GlobalIdTable.ContainsKey(id))
				{
					GlobalIdTable.Add(id, item);
					GlobalIdByItem.Add(item, id);
				}
				else
				{
					(item as ISetIFCGlobalId).SetIFCGlobalId("");
				}
			}
			else
			{
				// The item is registered and its current id is already a key: nothing changes when
				// the key is its own, and an id that another item holds is replaced by a fresh one.
				if (GlobalIdTable.ContainsKey(id))
				{
					var ret = GlobalIdTable[id];
					if (!object.ReferenceEquals(ret, item))
						(item as ISetIFCGlobalId).SetIFCGlobalId("");
					return;
				}
				// Example: an item stored under "A" now reports "B", which is free, so "A" is
				// removed and the item is stored under "B" in both maps. If "A" is no longer a key
				// of GlobalIdTable, nothing changes.
				string oldId = GlobalIdByItem[item];
				if (GlobalIdTable.ContainsKey(oldId))
				{
					GlobalIdTable.Remove(oldId);
					GlobalIdByItem.Remove(item);
					GlobalIdTable.Add(id, item);
					GlobalIdByItem.Add(item, id);
					return;
				}
			}
		}

		/// <summary>
		/// Returns null for an id that was never registered or has been removed.
		/// </summary>
		public IIFCGlobalId GetObjectFromGlobalId(string id)
		{
			if (!GlobalIdTable.ContainsKey(id))
				return null;
			return GlobalIdTable[id];
		}

		[VectorDraw.Serialize.GlobalizedCategory("IFC")]
		public LengthUnits LUnits { get { return Project.Units.LUnits; } }

		/// <summary>
		/// Metres per one unit: Millimetre gives 0.001 and Inch gives 0.0254, while Metre and any
		/// unlisted unit give 1.
		/// </summary>
		internal static double UnitScale(LengthUnits lunit)
		{
			switch (lunit)
			{
				case LengthUnits.Centimetre:
					return 0.01;
				case LengthUnits.Millimetre:
					return 0.001;
				case LengthUnits.Foot:
                    return GeometryGym.Ifc.IfcUnitAssignment.FeetToMetre;
				case LengthUnits.Inch:
					return 0.0254;
				default:
					return 1;
			}
		}
		/// <summary>
		/// Converts a value from the project's length unit to destination by way of metres. With
		/// the project in Millimetre, converting 1500 to Metre gives 1500 * 0.001 / 1 = 1.5.
		/// </summary>
		public double ConvertToUnit(double value, LengthUnits destination)
		{
			return value * UnitScale(LUnits) / UnitScale(destination);
		}

		/// <summary>
		/// Writes Project and RenderProperties after the base fields; DeSerialize reads these names
		/// back.
		/// </summary>
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(this.mproject, "Project");
			serializer.Serialize(this.RenderProperties, "RenderProperties");
		}

		/// <summary>
		/// Fields the base handles come first. A Project value is then relinked to this document, a
		/// Placement value is kept for OnDocumentSelected, and RenderProperties replaces the
		/// current one. Any other name returns false.
		/// </summary>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
			{ }
			else if (fieldname == "Project")
			{
				this.mproject = (vdIFCProject)value;
				// A null Project value is stored as it is, without relinking.
				if (this.mproject!=null)
				{
					this.mproject.SetIFCDocument(this);
				}
			}
			else if (fieldname == "Placement")
				this.mworldmatrix = (Matrix)value;
			else if (fieldname == "RenderProperties")
				this.mRenderProperties = (vdIFCRenderProperties)value;
			else
				return false;
			return true;
		}

		[VectorDraw.Serialize.GlobalizedCategory("IFC")]
		public vdIFCRenderProperties RenderProperties //get
		{
			get { return this.mRenderProperties; }
		}
		/// <summary>
		/// Copies the base properties and, when the source is also a vdIFCDocument, a clone of its
		/// project and its file name. Matching against itself does nothing.
		/// </summary>
		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			if (this == _from) return;
			base.MatchProperties(_from, thisdocument);
			vdIFCDocument temp = _from as vdIFCDocument;
			if (temp == null) return;
			// The clone is taken through temp.Project, so a source whose project is null throws
			// here. The replaced project is disposed, as in Init, so its ids leave this document.
			if (this.mproject != null)
				this.mproject.Dispose();
			this.mproject = temp.Project.Clone() as vdIFCProject;
			// The clone is linked to this document and owned by it, as the constructor and Init
			// do.
			this.Project.SetIFCDocument(this);
			this.mproject.InternalSetOwner(this);
			this.mIfcFileName = temp.mIfcFileName;
		}

		/// <summary>
		/// Called by derived class to dispose any resources allocated by this instance, overridding methods must call the base method
		/// </summary>
		public override void Dispose()
		{
			// Clearing the owner also clears the project's owner, through InternalSetOwner below.
			base.Dispose();
			this.InternalSetOwner(null);
		}

		/// <summary>
		/// Starts with an empty project that is already linked to this document.
		/// </summary>
		public vdIFCDocument()
			: base()
		{
			this.mproject.SetIFCDocument(this);
			this.SetUnRegisterDocument(documentComponent.Document);
			this.setDocumentDefaults();
		}

		/// <summary>
		/// Runs the default constructor, then sets the project's length unit.
		/// </summary>
		internal vdIFCDocument(LengthUnits lengthUnits)
			: this()
		{
			this.Project.Units.InitLengthUnits(lengthUnits);
		}

		[VectorDraw.Serialize.GlobalizedCategory("IFC")]
		public string FILE_SCHEMA { get { return this.mFILE_SCHEMA; } }

		[VectorDraw.Serialize.GlobalizedCategory("IFC")]
		public string IFCFileName { get { return this.mIfcFileName; } }
		/// <summary>
		/// Gives Open a fresh project. The old one is disposed first, then the new one is linked
		/// and owned as in MatchProperties.
		/// </summary>
		void Init()
		{
			if (this.mproject != null)
				this.mproject.Dispose();
			this.mproject = new vdIFCProject();
			this.mproject.SetIFCDocument(this);
			this.mproject.InternalSetOwner(this);
		}

		/// <summary>
		/// Adds one IFC building to site, then its storeys and their products, recording each in
		/// Decomposed. Callers check Decomposed first, since Dictionary.Add throws on a key that is
		/// already present; storeys already recorded are skipped.
		/// </summary>
		private void ScanBuilding(vdIFCSite site, GeometryGym.Ifc.IfcBuilding ifcbuilding, Dictionary<GeometryGym.Ifc.IfcProduct, GeometryGym.Ifc.IfcProduct> Decomposed)
		{
			OnReadIFCItem(ifcbuilding);

			Decomposed.Add(ifcbuilding, ifcbuilding);
			// One progress step for each building, storey and product read; Open sizes the meter
			// by the number of extracted products.
			this.Document.MeterProgress.Progress();
			vdIFCBuilding building = site.Buildings.Add(ifcbuilding.Name);
			(building as ISetIFCGlobalId).SetIFCGlobalId(ifcbuilding.GlobalId);
			building.PropertiesGroup.FillFromIFC(ifcbuilding, this);
			building.LongName = ifcbuilding.LongName;
			building.Description = ifcbuilding.Description;
			// The address is built only when the file has one; otherwise Address is left as the
			// new building has it.
			if (ifcbuilding.BuildingAddress != null)
			{
				vdAddress address = new vdAddress();
				if (ifcbuilding.BuildingAddress.AddressLines != null)
				{
					foreach (var item in ifcbuilding.BuildingAddress.AddressLines)
					{
						address.AddressLines.AddItem(item);
					}
				}
				address.Country = ifcbuilding.BuildingAddress.Country;
				address.InternalLocation = ifcbuilding.BuildingAddress.InternalLocation;
				address.PostalBox = ifcbuilding.BuildingAddress.PostalBox;
				address.PostalCode = ifcbuilding.BuildingAddress.PostalCode;
				address.Region = ifcbuilding.BuildingAddress.Region;
				address.Town = ifcbuilding.BuildingAddress.Town;
				building.Address = address;
			}

			vdIFCProduct ifcproduct;
			foreach (var ifcBuildingStorey in ifcbuilding.Extract<GeometryGym.Ifc.IfcBuildingStorey>())
			{
				if (Decomposed.ContainsKey(ifcBuildingStorey)) continue;
				OnReadIFCItem(ifcBuildingStorey);

				Decomposed.Add(ifcBuildingStorey, ifcBuildingStorey);
				this.Document.MeterProgress.Progress();
				vdIFCBuildingStorey storey = building.BuildingStoreys.Add(ifcBuildingStorey.Name);
				(storey as ISetIFCGlobalId).SetIFCGlobalId(ifcBuildingStorey.GlobalId);
				storey.PropertiesGroup.FillFromIFC(ifcBuildingStorey, this);
				storey.LongName = ifcBuildingStorey.LongName;
				storey.Description = ifcBuildingStorey.Description;

				// Elements the storey contains are read first. The Extract pass below then adds
				// only the products not yet recorded, because ReadIFCProduct returns null for
				// recorded ones.
				var listContains = ifcBuildingStorey.ContainsElements;
				if (listContains!=null && listContains.Count > 0)
                {
					foreach (var item in listContains)
					{
						if (item.RelatedElements!=null && item.RelatedElements.Count>0)
                        {
							foreach (var el in item.RelatedElements)
                            {
								ifcproduct = ReadIFCProduct(el, Decomposed);
								if (ifcproduct != null)
									storey.Products.Add(ifcproduct);
							}
                        }
					}
				}

				foreach (var ifcProduct in ifcBuildingStorey.Extract<GeometryGym.Ifc.IfcProduct>())
				{
					ifcproduct = ReadIFCProduct(ifcProduct, Decomposed);
					if (ifcproduct != null)
						storey.Products.Add(ifcproduct);
				}
			}
			// Products found directly under the building are added to the active storey of the
			// active building of site.
			foreach (var ifcProduct in ifcbuilding.Extract<GeometryGym.Ifc.IfcProduct>())
			{
				ifcproduct = ReadIFCProduct(ifcProduct, Decomposed);
				if (ifcproduct != null)
					site.Buildings.Active.BuildingStoreys.Active.Products.Add(ifcproduct);
			}
		}

		/// <summary>
		/// Reads filename into this figure and replaces its project. Returns false when the figure
		/// has no document or when any step throws; the exception is swallowed and the project may
		/// be left partly filled. Undo recording is disabled for the whole read and restored in
		/// finally.
		/// </summary>
		internal bool Open(string filename)
		{
			if (this.Document == null)
				return false;
			this.Document.UndoHistory.PushEnable(false);
			// Saved here and restored in finally, so the global point-on-plane tolerance is the
			// same after Open as before it, whether the read succeeds or fails.
			double deq = Globals.DefaultPointOnPlaneEquality;
			// The document's active pen color is saved and restored in finally the same way.
			vdColor cc = this.Document.ActivePenColor;
			bool ret = true;
			try
			{
				GeometryGym.Ifc.DatabaseIfc dbIfc = new GeometryGym.Ifc.DatabaseIfc();
				this.Document.MeterProgress.start("Open file", 100);
				dbIfc.ReadIFCFile(filename, this.Document);
				this.Document.MeterProgress.stop();
				this.mFILE_SCHEMA = dbIfc.mFILE_SCHEMA;
				// Both pen colors become a new Color256Flag color during the read; only the
				// document's value is put back in finally.
				this.Document.ActivePenColor = new vdColor(vdColor.ColorType.Color256Flag);
				this.PenColor = new vdColor(vdColor.ColorType.Color256Flag);

				GeometryGym.Ifc.IfcProject ifcProject = dbIfc.Project;
				Init();
				LengthUnits lUnits;
				// The file's metre scale is compared exactly: 0.001 gives Millimetre and 0.01
				// gives Centimetre, while any other value, such as 0.1 or 1, falls back to Metre.
				if (dbIfc.ScaleSI == 0.001)
					lUnits = LengthUnits.Millimetre;
				else if (dbIfc.ScaleSI == 0.01)
					lUnits = LengthUnits.Centimetre;
				else if (dbIfc.ScaleSI == 0.0254)
					lUnits = LengthUnits.Inch;
				else if (dbIfc.ScaleSI == GeometryGym.Ifc.IfcUnitAssignment.FeetToMetre)
					lUnits = LengthUnits.Foot;
				else
					lUnits = LengthUnits.Metre;

				this.Project.Name = ifcProject.Name;
				this.Project.LongName = ifcProject.LongName;
				this.Project.Phase = ifcProject.Phase;
				this.Project.Description = ifcProject.Description;
				// Factory values are set first. When the project has owner history, its names
				// replace them, with the person written as given name, a space, then family name.
				this.Project.ApplicationName = dbIfc.Factory.ApplicationFullName;
				this.Project.OrganizationName = dbIfc.Factory.Organization.Name;
				this.Project.PersonName = dbIfc.Factory.Person.Name;
				if (ifcProject.OwnerHistory != null)
				{
					this.Project.ApplicationName = ifcProject.OwnerHistory.OwningApplication.ApplicationFullName;
					this.Project.OrganizationName = ifcProject.OwnerHistory.OwningUser.TheOrganization.Name;
					this.Project.PersonName = ifcProject.OwnerHistory.OwningUser.ThePerson.GivenName + " " + ifcProject.OwnerHistory.OwningUser.ThePerson.FamilyName;
				}
				// Units from the file are added before InitLengthUnits applies the length unit
				// chosen above.
				if (ifcProject.UnitsInContext != null && ifcProject.UnitsInContext.Units != null && ifcProject.UnitsInContext.Units.Count > 0)
				{
					foreach (var item in ifcProject.UnitsInContext.Units)
					{
						Project.Units.AddItem(item as GeometryGym.Ifc.IfcNamedUnit);
					}
				}
				Project.Units.InitLengthUnits(lUnits);

				(Project as ISetIFCGlobalId).SetIFCGlobalId(ifcProject.GlobalId);
				this.Project.PropertiesGroup.FillFromIFC(ifcProject, this);

				// True north is read from the first representation context only.
				if (ifcProject.RepresentationContexts != null && ifcProject.RepresentationContexts.Count > 0)
                {
					var context = ifcProject.RepresentationContexts[0] as GeometryGym.Ifc.IfcGeometricRepresentationContext;
					if (context!=null && context.TrueNorth != null)
                    {
						mproject.TrueNorth = new Vector(context.TrueNorth.DirectionRatioX, context.TrueNorth.DirectionRatioY, context.TrueNorth.DirectionRatioZ);
                    }
				}

				// Products are read in passes that share Decomposed: sites and buildings first,
				// then shapes reached through the representation contexts, then every extracted
				// product. ReadIFCProduct skips whatever an earlier pass recorded, so each product
				// is placed only once.
				List<GeometryGym.Ifc.IfcProduct> ifcentities = ifcProject.Extract<GeometryGym.Ifc.IfcProduct>();
				Dictionary<GeometryGym.Ifc.IfcProduct, GeometryGym.Ifc.IfcProduct> Decomposed = new Dictionary<GeometryGym.Ifc.IfcProduct, GeometryGym.Ifc.IfcProduct>();
				this.Document.MeterProgress.start("Converting file", ifcentities.Count);
				int sitecounter = 0;
				// Holds type declarations and products that lie outside any site or building. It
				// joins Project.Sites only when something is put into it, and its name carries a
				// fresh encoded Guid.
				vdIFCSite newsite = new vdIFCSite();
				newsite.Name = "Extra " + VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
				foreach (var ifcentity in ifcentities)
				{
					if (ifcentity is GeometryGym.Ifc.IfcSite)
					{
						if (Decomposed.ContainsKey(ifcentity)) continue;
						OnReadIFCItem(ifcentity);

						Decomposed.Add(ifcentity, ifcentity);
						this.Document.MeterProgress.Progress();
						GeometryGym.Ifc.IfcSite ifcSite = ifcentity as GeometryGym.Ifc.IfcSite;
						vdIFCSite site = this.Project.Site;
						// The first IFC site fills the project's existing Site; each later one
						// gets a new vdIFCSite, which is added to Sites below.
						if (sitecounter > 0)
						{
							site = new vdIFCSite();
						}
						sitecounter++;
						(site as ISetIFCGlobalId).SetIFCGlobalId(ifcSite.GlobalId);
						site.PropertiesGroup.FillFromIFC(ifcSite, this);
						site.Name = ifcSite.Name;
						site.LongName = ifcSite.LongName;
						site.Description = ifcSite.Description;
						if (ifcSite.SiteAddress != null)
						{
							vdAddress address = new vdAddress();
							if (ifcSite.SiteAddress.AddressLines != null)
							{
								foreach (var item in ifcSite.SiteAddress.AddressLines)
								{
									address.AddressLines.AddItem(item);
								}
							}
							address.Country = ifcSite.SiteAddress.Country;
							address.InternalLocation = ifcSite.SiteAddress.InternalLocation;
							address.PostalBox = ifcSite.SiteAddress.PostalBox;
							address.PostalCode = ifcSite.SiteAddress.PostalCode;
							address.Region = ifcSite.SiteAddress.Region;
							address.Town = ifcSite.SiteAddress.Town;
							if (ifcSite.RefLatitude != null && ifcSite.RefLongitude != null)
							{
								// Compound angles become decimal degrees: 37° 58' 30" gives
								// 30/3600 + 58/60 + 37 = 37.975.
								double lat = ifcSite.RefLatitude.mSeconds / 3600d + ifcSite.RefLatitude.mMinutes / 60d + ifcSite.RefLatitude.mDegrees;
								double lon = ifcSite.RefLongitude.mSeconds / 3600d + ifcSite.RefLongitude.mMinutes / 60d + ifcSite.RefLongitude.mDegrees;
								address.GPSLocation = new GPS_POSITION(lat, lon);
							}
							site.Address = address;
						}
						this.Project.Sites.Add(site);

						vdIFCProduct ifcproduct;
						// The site's own shape, if it has one, becomes a product of the site.
						// ReadProductRepresentation does not record anything in Decomposed.
						ifcproduct = ReadProductRepresentation(ifcSite);
						if (ifcproduct != null)
							site.Products.Add(ifcproduct);

						var listContains = ifcSite.ContainsElements;
						if (listContains!=null && listContains.Count > 0)
                        {
							foreach (var item in listContains)
							{
								if (item.RelatedElements != null && item.RelatedElements.Count > 0)
								{
									foreach (var top in item.RelatedElements)
                                    {
										// The element tagged "vdifceval" is the one that Save adds
										// for unlicensed exports; it is marked as read and skipped
										// here, so neither the Extract pass below nor the passes
										// over all products read it back into the model.
										if (top is GeometryGym.Ifc.IfcElement && ((GeometryGym.Ifc.IfcElement)top).Tag == "vdifceval") { Decomposed[top] = top; continue; }
										ifcproduct = ReadIFCProduct(top, Decomposed);
										if (ifcproduct != null)
											site.Products.Add(ifcproduct);
									}
								}
							}
						}

						// Buildings already recorded are skipped.
						foreach (var building in ifcSite.Extract<GeometryGym.Ifc.IfcBuilding>())
						{
							if (Decomposed.ContainsKey(building)) continue;
							ScanBuilding(site, building, Decomposed);
						}
						foreach (var ifcProduct in ifcSite.Extract<GeometryGym.Ifc.IfcProduct>())
						{
							if (ifcProduct is GeometryGym.Ifc.IfcElement && ((GeometryGym.Ifc.IfcElement)ifcProduct).Tag == "vdifceval") continue;
							ifcproduct = ReadIFCProduct(ifcProduct, Decomposed);
							if (ifcproduct != null)
								site.Products.Add(ifcproduct);
						}
						
					}
					else if (ifcentity is GeometryGym.Ifc.IfcBuilding)
					{
						// A building not reached through any site is placed in the project's
						// default Site.
						if (Decomposed.ContainsKey(ifcentity)) continue;
						ScanBuilding(this.Project.Site, ifcentity as GeometryGym.Ifc.IfcBuilding, Decomposed);
					}
				}
				// For each type declaration, every representation map of every type product
				// becomes a block insert whose block is named IFC_ plus the map's index. A map
				// whose block already exists is skipped. The inserts of one declaration go into a
				// single product of the extra site.
				foreach (var item in ifcProject.Declares)
				{
					vdEntities declares = new vdEntities();
					foreach (var prod in item.RelatedDefinitions)
					{
						GeometryGym.Ifc.IfcTypeProduct ifcType = prod as GeometryGym.Ifc.IfcTypeProduct;
						if (ifcType != null)
						{
							foreach (var rep in ifcType.RepresentationMaps)
							{
								string vdblname = "IFC_" + rep.Index.ToString();
								if (this.Document.Blocks.FindName(vdblname) != null) continue;
								vdInsert ins = UtilsForOpen.createMap(rep, null, this);
								if (ins != null && ins.Block != null)
								{
									// A color stored on the block under IFC_Color becomes the
									// insert's pen color.
									vdColor color = ins.Block.XProperties["IFC_Color"] as vdColor;
									if (color != null)
									{
										ins.PenColor = color;
									}
									declares.AddItem(ins);
								}
							}
						}
					}
					if (declares.Count > 0)
					{
						this.Project.Sites.Add(newsite);
						vdIFCProduct product = new vdIFCProduct(Document, item.Name, item.Description, item.GlobalId, "");
						foreach (var ent in declares)
						{
							if (ent.Deleted) continue;
							product.Entities.AddItem(ent);
						}
						// The temporary list is emptied once its live entities are in the product.
						declares.RemoveAll();
						newsite.Products.Add(product);
					}
				}

				this.Document.MeterProgress.stop();

				// Collects the products not reached through the spatial tree: first those found
				// through shapes in the representation contexts, then any extracted product still
				// unrecorded. All of them go to the extra site.
				vdArray<vdIFCProduct> newProducts = new vdArray<vdIFCProduct>();
				if (ifcProject.RepresentationContexts != null)
				{
					foreach (var representationContext in ifcProject.RepresentationContexts)
					{
						GeometryGym.Ifc.IfcGeometricRepresentationContext geometryRepresentationContext = representationContext as GeometryGym.Ifc.IfcGeometricRepresentationContext;
						if (geometryRepresentationContext != null)
						{
							if (geometryRepresentationContext.RepresentationsInContext != null)
							{
								foreach (var representation in geometryRepresentationContext.RepresentationsInContext)
								{
									foreach (var productRepresentation in representation.mOfProductRepresentation)
									{
										GeometryGym.Ifc.IfcProductDefinitionShape ifcProductDefinition = productRepresentation as GeometryGym.Ifc.IfcProductDefinitionShape;
										if (ifcProductDefinition != null)
										{
											foreach (var product in ifcProductDefinition.ShapeOfProduct)
											{
												vdIFCProduct ifcproduct = ReadIFCProduct(product, Decomposed);
												if (ifcproduct != null)
													newProducts.AddItem(ifcproduct);
											}
										}
									}
								}
							}
						}
					}
				}
				foreach (var item in ifcentities)
				{
					vdIFCProduct ifcproduct = ReadIFCProduct(item, Decomposed);
					if (ifcproduct != null)
						newProducts.AddItem(ifcproduct);
				}
				if (newProducts.Count > 0)
				{
					this.Project.Sites.Add(newsite);
					foreach (var item in newProducts)
					{
						newsite.Products.Add(item);
					}
				}

				// Each extracted product still missing from Decomposed is reported as a generic
				// error with its type name and index, for example "item #42 of IfcWall type was
				// not added".
				foreach (var product in ifcentities)
				{
					if (!Decomposed.ContainsKey(product))
					{
						this.Document.RaiseGenericError("IFC OPEN", string.Format("item #{1} of {0} type was not added", product.GetType().Name, product.Index));
					}
				}

				// The file name is kept only when every step above has succeeded.
				this.mIfcFileName = filename;
				dbIfc = null;
			}
			catch
			{
				ret = false;
			}
			finally
			{
				Globals.DefaultPointOnPlaneEquality = deq;
				this.Document.ActivePenColor = cc;
				this.Document.UndoHistory.PopEnable();
				// Runs on success and on failure alike.
				UtilsForOpen.printDictionay(this);
			}

			return ret;
		}

		/// <summary>
		/// Called for each IFC item just before it is recorded in Decomposed.
		/// </summary>
		private void OnReadIFCItem(GeometryGym.Ifc.IfcProduct item) { }

		/// <summary>
		/// Builds a product from the IFC product's own representations only, with no parts and no
		/// openings, and records nothing in Decomposed. Returns null when there is no
		/// representation or when no entity was created.
		/// </summary>
		private vdIFCProduct ReadProductRepresentation(GeometryGym.Ifc.IfcProduct product)
		{
			if (product.Representation == null) return null;
			Matrix placementMatrix = UtilsForOpen.LocalPlaceMentMatrix(product.Placement as GeometryGym.Ifc.IfcLocalPlacement);
			// refLine is passed to createfigures, and afterwards its PenColor becomes the
			// product's pen color.
			vdLine refLine = new vdLine();
			refLine.PenColor = new vdColor() { ColorFlag = vdColor.ColorType.Color256Flag };
			vdEntities ents = new vdEntities();
			ents.SetUnRegisterDocument(this.Document);
			foreach (var rep in product.Representation.Representations)
			{
				UtilsForOpen.createfigures(rep, Matrix.Identity, ents, this, product, refLine);
			}
			if (ents.Count == 0) return null;
			
			vdIFCProduct ret = new vdIFCProduct(this.Document, product.Name, product.Description, product.GlobalId, product.GetType().Name);
			ret.Layer = Document.Layers.Standard;
			ret.PenColor = refLine.PenColor;
			ret.Placement = placementMatrix;
			ret.PropertiesGroup.FillFromIFC(product, this);
			foreach (var item in ents)
			{
				// Entities flagged Deleted are left out, and the temporary list is then emptied.
				if (item.Deleted) continue;
				ret.Entities.AddItem(item);
			}
			ents.RemoveAll();
			return ret;
		}

		/// <summary>
		/// Reads one IFC product, with its decomposed parts and its openings, into a new
		/// vdIFCProduct. Returns null for null or already recorded input. The product is recorded
		/// before the representation check, so one without geometry returns null yet counts as read
		/// and is not reported by Open.
		/// </summary>
		private vdIFCProduct ReadIFCProduct(GeometryGym.Ifc.IfcProduct product, Dictionary<GeometryGym.Ifc.IfcProduct, GeometryGym.Ifc.IfcProduct> Decomposed)
		{
			if (product == null) return null;
			if (Decomposed.ContainsKey(product)) return null;
			OnReadIFCItem(product);

			Decomposed.Add(product, product);
			this.Document.MeterProgress.Progress();

			if (product.Representation == null) return null;
			Matrix placementMatrix = UtilsForOpen.LocalPlaceMentMatrix(product.Placement as GeometryGym.Ifc.IfcLocalPlacement);

			vdLine refLine = new vdLine();
			refLine.PenColor = new vdColor() { ColorFlag = vdColor.ColorType.Color256Flag };
			vdEntities ents = new vdEntities();
			ents.SetUnRegisterDocument(this.Document);
			foreach (var rep in product.Representation.Representations)
			{
				UtilsForOpen.createfigures(rep, Matrix.Identity, ents, this, product, refLine);
			}

			// decomposes gathers the global ids of parts and of opening fillings, without
			// duplicates; they become the result's connections. representations keeps a
			// representation shared by several parts from being drawn twice.
			Dictionary<string, GeometryGym.Ifc.IfcProduct> decomposes = new Dictionary<string, GeometryGym.Ifc.IfcProduct>();
			Dictionary<GeometryGym.Ifc.IfcProductRepresentation, GeometryGym.Ifc.IfcProductRepresentation> representations = new Dictionary<GeometryGym.Ifc.IfcProductRepresentation, GeometryGym.Ifc.IfcProductRepresentation>();
			if (product.IsDecomposedBy != null)
			{
				foreach (var item in product.IsDecomposedBy)
				{
					if (item.RelatedObjects == null) continue;
					foreach (var related in item.RelatedObjects)
					{
						GeometryGym.Ifc.IfcProduct decomp = related as GeometryGym.Ifc.IfcProduct;
						if (decomp != null && decomp.Representation != null && !Decomposed.ContainsKey(decomp))
						{
							OnReadIFCItem(decomp);

							Decomposed.Add(decomp, decomp);
							if (!representations.ContainsKey(decomp.Representation))
							{
								representations.Add(decomp.Representation, decomp.Representation);
								foreach (var rep in decomp.Representation.Representations)
								{
									// Part geometry is merged into the host product's entity list,
									// its world placement brought back through the host's inverse;
									// the part object built below is not added to any collection,
									// and only its id is kept through decomposes.
									UtilsForOpen.createfigures(rep, UtilsForOpen.LocalPlaceMentMatrix(decomp.Placement as GeometryGym.Ifc.IfcLocalPlacement) * placementMatrix.GetInvertion(), ents, this, product, refLine);
								}
							}

							vdIFCProduct ifcproduct = new vdIFCProduct(this.Document, decomp.Name, decomp.Description, decomp.GlobalId, decomp.GetType().Name);
							ifcproduct.PropertiesGroup.FillFromIFC(decomp, this);
							ifcproduct.SetIFCDocument(this);
							GeometryGym.Ifc.IfcProduct p = decomp;
							if (p != null && !decomposes.ContainsKey(p.GlobalId))
							{
								decomposes.Add(p.GlobalId, p);
							}
						}
					}
				}
			}

			// Openings are cut from the host only when the DecomposeOpenings bit of
			// mIFCImportProperties is clear.
			bool decomposeOpenings = (mIFCImportProperties & vdFileProperties.IFCImportPropertiesFlags.DecomposeOpenings) == 0;
			if (product is GeometryGym.Ifc.IfcElement)
			{
				var openings = (product as GeometryGym.Ifc.IfcElement).HasOpenings;
				if (openings != null)
                {
					for (int i = 0; i < openings.Count; i++)
					{
						var opening = openings[i];
						var op = opening.RelatedOpeningElement;

						// Each opening is recorded as read, whether or not it is cut.
						if (op != null && !Decomposed.ContainsKey(op))
                        {
							OnReadIFCItem(op);
							Decomposed.Add(op, op);
						}
						if (op != null && op.Representation != null && decomposeOpenings)// decompose
						{
							Matrix placement = new Matrix();
							GeometryGym.Ifc.IfcLocalPlacement ifclocalplace = op.Placement as GeometryGym.Ifc.IfcLocalPlacement;
							if (ifclocalplace != null)
							{
								// An opening placed relative to the host's own placement uses its
								// relative placement alone. Any other opening is placed in world
								// terms and then brought into the host's frame through the inverse
								// of the host's placement.
								if (ifclocalplace.PlacementRelTo == product.Placement)
									placement = UtilsForOpen.PlaceMentMatrix(ifclocalplace.RelativePlacement);
								else
								{
									placement = UtilsForOpen.LocalPlaceMentMatrix(ifclocalplace) * placementMatrix.GetInvertion();
								}
							}

							vdEntities opents = new vdEntities();
							opents.SetUnRegisterDocument(this.Document);
							foreach (var rep in op.Representation.Representations)
							{
								UtilsForOpen.createfigures(rep, placement, opents, this, product, refLine);
							}

							// Each opening piece that is, or converts to, a polyface is subtracted
							// from every live host solid. cj is read before the inner loop starts,
							// so results added for one piece are cut again by the next piece: host
							// A with pieces P1 and P2 gives A' as A minus P1 with A marked
							// Deleted, then A'' as A' minus P2.
							for (int k = 0; k < opents.Count; k++)
							{
								if (opents[k].Deleted) continue;
								if (opents[k] is vdPolyface || opents[k] is IToPolyface)
								{
									vdPolyface poly2 = opents[k] is vdPolyface ? opents[k] as vdPolyface : (opents[k] as IToPolyface).ToMesh(0);
									for (int j = 0, cj = ents.Count; j < cj; j++)
									{
										var ent = ents[j];
										if (ent.Deleted) continue;
										if (ent is vdPolyface || ent is IToPolyface)
										{
											vdPolyface polyface = new vdPolyface(this.Document);
											polyface.SelectingMode = PolyFaceSelectingMode.LineAsBox;
											// The host is cloned or converted, so a subtraction
											// that fails leaves the original entity unchanged.
											vdPolyface poly1 = ent is vdPolyface ? (ent as vdPolyface).Clone(null) as vdPolyface : (ent as IToPolyface).ToMesh(0);

											UtilsForOpen.CombinePolyfacesEx(polyface, poly1, poly2, VectorDraw.Professional.vdFigures.BooleanOperation.OP_SUBSTRACT, product, this.Document);
											// A result with no faces is dropped, and the host
											// stays as it was.
											if (polyface.FaceList.Count > 0)
											{
												ent.Deleted = true;
												ents.AddItem(polyface);
											}
										}
									}
								}
							}
							opents.RemoveAll();
						}
						{
							// Runs whether or not the opening was cut: the global id of each
							// filling of an opening element is added to decomposes once.
							var elementopening = (op as GeometryGym.Ifc.IfcOpeningElement);
							if(elementopening != null)
                            {
								for (int j = 0; j < elementopening.HasFillings.Count; j++)
								{
									var item = elementopening.HasFillings[j];
									if (item != null)
									{
										var inner = item.RelatedBuildingElement;
										if (inner != null && !decomposes.ContainsKey(inner.GlobalId))
											decomposes.Add(inner.GlobalId, inner);
									}
								}
							}
						}
					}
				}
			}

			vdIFCProduct ret = new vdIFCProduct(this.Document, product.Name, product.Description, product.GlobalId, product.GetType().Name);
			// Connection ids are copied out in the dictionary's enumeration order.
			string[] keys = new string[decomposes.Count];
			decomposes.Keys.CopyTo(keys, 0);
			ret.setConnections(keys);
			ret.Layer = Document.Layers.Standard;
			ret.PenColor = refLine.PenColor;
			ret.Placement = placementMatrix;
			ret.PropertiesGroup.FillFromIFC(product, this);
			foreach (var item in ents)
			{
				if (item.Deleted) continue;
				ret.Entities.AddItem(item);
			}
			ents.RemoveAll();
			return ret;
		}

		/// <summary>
		/// Writes this figure to filename. A name without an IFC extension is saved as the
		/// VectorDraw document from ToVDFComponent, which gives false when the project is hidden.
		/// Otherwise an IFC model is built from the project tree and written, with a null
		/// exportprops meaning default settings.
		/// </summary>
		internal bool Save(string filename, vdIFCExportProperties exportprops)
		{
			if (this.Document == null) return false;

			if (!vdIFCComponent.IsIFCExtension(filename))
			{
				vdDocumentComponent comp = this.ToVDFComponent();
				if (comp == null) return false;
				bool saved = comp.Document.SaveAs(filename);
				comp.Dispose();
				return saved;
			}

			if (exportprops == null)
				exportprops = new vdIFCExportProperties();

			// IFC3 selects the IFC2x3 coordination view; any other version selects the IFC4
			// reference view.
			GeometryGym.Ifc.ModelView modelview = exportprops.IFCVersion == IFCVersionEnum.IFC3 ? GeometryGym.Ifc.ModelView.Ifc2x3CoordinationView : GeometryGym.Ifc.ModelView.Ifc4ReferenceView;
			GeometryGym.Ifc.DatabaseIfc dbIfc = new GeometryGym.Ifc.DatabaseIfc(false, modelview);


			dbIfc.Factory.ApplicationFullName = this.Project.ApplicationName;
			dbIfc.Factory.Organization.Name = this.Project.OrganizationName;
			dbIfc.Factory.Person.GivenName = this.Project.PersonName;
			// The meter total counts every product slot, null or deleted ones too. This matches
			// the Progress calls below, which come before such slots are skipped.
			this.Document.MeterProgress.start("Converting objects", this.GetAllEntitiesCount());

			// Curve resolution handed to the render that gathers the exported geometry.
			int curveresolution = 20;

			// irender turns drawn entities into IFC representations; each product is drawn between
			// a StartRepresentation and an EndRepresentation call.
			ifcrender irender = new ifcrender(this, dbIfc, curveresolution, filename, exportprops);
			irender.StartDraw(true);

			GeometryGym.Ifc.IfcProject ifcProject = new GeometryGym.Ifc.IfcProject(dbIfc, Project.Name);
			ifcProject.LongName = Project.LongName;
			ifcProject.Description = Project.Description;

			ifcProject.UnitsInContext = new GeometryGym.Ifc.IfcUnitAssignment(dbIfc);
			foreach (vdIFCUnit item in Project.Units)
			{
				ifcProject.UnitsInContext.AddUnit(item.ToIFCUNIT(dbIfc));
			}
			ifcProject.GlobalId = Project.IFCGlobalId;

			GeometryGym.Ifc.IfcGeometricRepresentationContext ifcrepresentationcontext = new GeometryGym.Ifc.IfcGeometricRepresentationContext(dbIfc, 0, 1e-08);
			// Only the x and y of true north are written, with z set to 0.
			ifcrepresentationcontext.TrueNorth = new GeometryGym.Ifc.IfcDirection(dbIfc, this.Project.TrueNorth.x, this.Project.TrueNorth.y, 0);
			Project.PropertiesGroup.FillIFCXproperties(ifcProject);

			// After the loop this holds the last site written, and the evaluation element below is
			// attached to it.
			GeometryGym.Ifc.IfcSite ifcSite = null;
			foreach (vdIFCSite site in this.Project.Sites)
			{
				if (site.Deleted) continue;
				ifcSite = new GeometryGym.Ifc.IfcSite(dbIfc, site.Name);
				ifcSite.LongName = site.LongName;
				ifcSite.Description = site.Description;
				ifcSite.GlobalId = site.IFCGlobalId;
				site.PropertiesGroup.FillIFCXproperties(ifcSite);

				GeometryGym.Ifc.IfcPostalAddress addr = new GeometryGym.Ifc.IfcPostalAddress(dbIfc);
				foreach (var item in site.Address.AddressLines)
				{
					addr.mAddressLines.Add(item);
				}
				addr.mCountry = site.Address.Country;
				addr.mInternalLocation = site.Address.InternalLocation;
				addr.mPostalBox = site.Address.PostalBox;
				addr.mPostalCode = site.Address.PostalCode;
				addr.mRegion = site.Address.Region;
				addr.mTown = site.Address.Town;
				ifcSite.SiteAddress = new GeometryGym.Ifc.IfcPostalAddress(dbIfc, addr);
				ifcSite.RefLatitude = new GeometryGym.Ifc.IfcCompoundPlaneAngleMeasure(site.Address.GPSLocation.Latitude);
				ifcSite.RefLongitude = new GeometryGym.Ifc.IfcCompoundPlaneAngleMeasure(site.Address.GPSLocation.Longitude);

				// Aggregates the site under the project.
				new GeometryGym.Ifc.IfcRelAggregates(dbIfc, "Project", "Site", ifcProject, ifcSite);

				// Site products are attached to the site; the storey loop below switches this to
				// each storey in turn.
				GeometryGym.Ifc.IfcProduct representedItem = ifcSite;

				for (int j = 0; j < site.Products.Count; j++)
				{
					this.Document.MeterProgress.Progress();
					var product = site.Products[j];
					if (product == null || product.Deleted) continue;
					irender.StartRepresentation();
					// Update runs before and after drawing. Any exception is swallowed, so the
					// product still gets whatever representation was gathered before the throw.
					try
					{
						product.Update();
						product.Draw(irender);
						product.Update();
					}
					catch (System.Exception)
					{
					}
					GeometryGym.Ifc.IfcProductRepresentation prodrep = irender.EndRepresentation();
					var ifcrepitem = product.AsIFCElement(dbIfc, representedItem, null, prodrep);
					// A product that gives no IFC element of its own is written as an
					// IfcVirtualElement under the site; at storey level the fallback is an
					// IfcBuildingElementProxy.
					if (ifcrepitem == null)
					{
						GeometryGym.Ifc.IfcProduct ifcp = new GeometryGym.Ifc.IfcVirtualElement(representedItem, null, prodrep);
						ifcp.Name = product.Name;
						ifcp.GlobalId = product.IFCGlobalId;
					}
				}

				for (int i = 0; i < site.Buildings.Count; i++)
				{
					var building = site.Buildings[i];
					GeometryGym.Ifc.IfcBuilding ifcBuilding = new GeometryGym.Ifc.IfcBuilding(ifcSite, building.Name);
					ifcBuilding.LongName = building.LongName;
					ifcBuilding.Description = building.Description;
					ifcBuilding.GlobalId = building.IFCGlobalId;
					building.PropertiesGroup.FillIFCXproperties(ifcBuilding);

					GeometryGym.Ifc.IfcPostalAddress buildingAddr = new GeometryGym.Ifc.IfcPostalAddress(dbIfc);
					foreach (var item in building.Address.AddressLines)
					{
						buildingAddr.mAddressLines.Add(item);
					}
					buildingAddr.mCountry = building.Address.Country;
					buildingAddr.mInternalLocation = building.Address.InternalLocation;
					buildingAddr.mPostalBox = building.Address.PostalBox;
					buildingAddr.mPostalCode = building.Address.PostalCode;
					buildingAddr.mRegion = building.Address.Region;
					buildingAddr.mTown = building.Address.Town;
					ifcBuilding.BuildingAddress = new GeometryGym.Ifc.IfcPostalAddress(dbIfc, buildingAddr);

					for (int k = 0; k < building.BuildingStoreys.Count; k++)
					{
						var storey = building.BuildingStoreys[k];
						GeometryGym.Ifc.IfcBuildingStorey ifcBuildingStorey = new GeometryGym.Ifc.IfcBuildingStorey(ifcBuilding, storey.Name, 0);
						ifcBuildingStorey.LongName = storey.LongName;
						ifcBuildingStorey.Description = storey.Description;
						ifcBuildingStorey.GlobalId = storey.IFCGlobalId;
						storey.PropertiesGroup.FillIFCXproperties(ifcBuildingStorey);

						representedItem = ifcBuildingStorey;
						for (int j = 0; j < storey.Products.Count; j++)
						{
							this.Document.MeterProgress.Progress();
							var product = storey.Products[j];
							if (product == null || product.Deleted) continue;
							irender.StartRepresentation();
							try
							{
								product.Update();
								product.Draw(irender);
								product.Update();
							}
							catch (System.Exception)
							{
							}
							GeometryGym.Ifc.IfcProductRepresentation prodrep = irender.EndRepresentation();
							var ifcrepitem = product.AsIFCElement(dbIfc, representedItem, null, prodrep);
							if (ifcrepitem == null)
							{
								GeometryGym.Ifc.IfcProduct ifcp = new GeometryGym.Ifc.IfcBuildingElementProxy( representedItem, null, prodrep);
								ifcp.Name = product.Name;
								ifcp.GlobalId = product.IFCGlobalId;
							}
						}
					}
				}
			}
			this.Document.MeterProgress.stop();

			// Without a license, a red text mesh tagged vdifceval is added to the last site; Open
			// skips elements that carry this tag.
			if (ifcSite != null && !LicManager.IsLicensed(typeof(vdIFCComponent)))
			{
				vdText text = new vdText(Document, "VectorDraw Evaluation", new gPoint(), 1, VdConstHorJust.Middle, VdConstVerJust.Top, Document.TextStyles.Standard);
				text.Thickness = text.Height;
				vdEntities entscol = text.Explode();
				vdFigure mesh = null;
				if (entscol.Count > 0 && entscol[0] is vdPolyhatch)
				{
					mesh = (entscol[0] as vdPolyhatch).ToMesh(0);
				}
				if (mesh != null)
				{
					Matrix mt = new Matrix();
					// The text is scaled to twice the model diagonal over 0.7 per character. A
					// diagonal of 100 and the 21-character string give 200 / 14.7, about 13.6.
					double scalefactor = 2 * gPoint.Distance3D(BoundingBox.Min, BoundingBox.Max) / (text.TextString.Length * 0.7);
					// up follows the bounding box diagonal. Crossing it with Y and then back gives
					// three orthogonal axes, which are normalized, scaled and centred on the box
					// midpoint.
					Vector up = new Vector(BoundingBox.Min, BoundingBox.Max);
					Vector right = new Vector(0, 1, 0);
					Vector sideway = Vector.CrossProduct(up, right);
					right = Vector.CrossProduct(sideway, up);
					up.Normalize();
					right.Normalize();
					sideway.Normalize();
					mt.Xdir = up * scalefactor;
					mt.Ydir = right * scalefactor;
					mt.Zdir = sideway * scalefactor;
					mt.Offset = BoundingBox.MidPoint;
					irender.StartRepresentation();
					irender.PushMatrix(mt);
					irender.PushPenstyle(System.Drawing.Color.Red, true, 255);
					mesh.Draw(irender);
					irender.PopPenstyle();
					irender.PopMatrix();
					var prodrep = irender.EndRepresentation();
					GeometryGym.Ifc.IfcVirtualElement ev = new GeometryGym.Ifc.IfcVirtualElement(ifcSite, null, prodrep);
					ev.Tag = "vdifceval";
				}
			}
			irender.EndDraw();
			irender.Dispose();
			irender = null;

			this.Document.MeterProgress.start("Saving file", 100);
			bool ret = dbIfc.WriteIFCFile(filename, Document);
			this.Document.MeterProgress.stop();
			dbIfc = null;

			// The file name is updated only when writing succeeded; UtilsForOpen.printDictionay
			// runs either way.
			if (ret)
			{
				mIfcFileName = filename;
			}
			UtilsForOpen.printDictionay(this);
			return ret;
		}

		/// <summary>
		/// Always reads as identity and ignores assignments. Because it is marked obsolete as an
		/// error, code that uses it does not compile.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[Obsolete("This property is no longer in use.It assume always as the initial one unit length matrix", true)]
		public Matrix Placement
		{
			get
			{
				return Matrix.Identity;
			}
			set
			{
			}
		}

		/// <summary>
		/// A unit matrix is skipped. Otherwise every entity, visible or not, is transformed before
		/// the base transform runs.
		/// </summary>
		public override void Transformby(Matrix mat)
		{
			if (mat.IsUnitMatrix())
				return;

			foreach (var item in this.GetAllEntities(false))
			{
				item.Transformby(mat);
			}
			base.Transformby(mat);
		}

		/// <summary>
		/// Drops the cached box so that BoundingBox computes it again, and asks an owning
		/// collection to recompute its bounds.
		/// </summary>
		internal void UpdateBoundingBox()
		{
			mBoundBox.Empty();
			if (Owner is vdEntities)
				(Owner as vdEntities).UpdateBounds();
		}

		/// <summary>
		/// Computed on first use from visible, non-deleted entities. The check is repeated inside
		/// the lock, so two threads do not both fill the box.
		/// </summary>
		public override Box BoundingBox
		{
			get
			{
				if (mBoundBox.IsEmpty && !mBoundBox.IsCalculated)
				{
					lock (this)
					{
						if (mBoundBox.IsEmpty)
						{
							foreach (var item in this.GetAllEntities(true))
							{
								if (item.Deleted) continue;
								mBoundBox.AddBox(item.BoundingBox);
							}
						}
						return mBoundBox;
					}
				}
				else
					return mBoundBox;
			}
		}
		public override void Update()
		{
			Project.Update();
			base.Update();
		}
		/// <summary>
		/// Returns clones, made with no document, of the visible entities; the originals stay in
		/// the project.
		/// </summary>
		public override vdEntities Explode()
		{
			vdEntities coll = this.GetAllEntities(true);
			vdEntities ret = new vdEntities();
			foreach (var item in coll)
			{
				ret.AddItem(item.Clone(null));
			}
			return ret;
		}

		#region Drawing
		/// <summary>
		/// Counts product slots at site and storey level in non-deleted sites, null and deleted
		/// ones included, to size the Save progress meter.
		/// </summary>
		private int GetAllEntitiesCount()
		{
			int ret = 0;
			foreach (vdIFCSite site in Project.Sites)
			{
				if (site.Deleted) continue;
				for (int i = 0; i < site.Buildings.Count; i++)
				{
					for (int j = 0; j < site.Buildings[i].BuildingStoreys.Count; j++)
					{
						foreach (vdIFCProduct product in site.Buildings[i].BuildingStoreys[j].Products)
						{
							ret++;
						}
					}
				}
				foreach (vdIFCProduct product in site.Products)
				{
					ret++;
				}
			}
			return ret;
		}
		private vdEntities GetAllEntities(bool checkVisibility)
		{
			return Project.GetAllEntities(checkVisibility);
		}

		/// <summary>
		/// Collects the layers, blocks and other table items used by the visible entities. It stops
		/// early if the base has already found the object or if this figure is deleted.
		/// </summary>
		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			base.GetTableDependecies(args);
			if (args.IsObjectFound) return;
			if (Deleted) return;
			this.GetAllEntities(true).GetTableDependecies(args);
		}

		/// <summary>
		/// Builds a new VectorDraw document that holds the visible project as nested blocks:
		/// project, sites, buildings, storeys and products. Each level is inserted into the one
		/// above at the origin with scale 1 and rotation 0, and the project block is inserted into
		/// model space. Returns null when the project is hidden, and leaves out deleted or hidden
		/// items at every level.
		/// </summary>
		public vdDocumentComponent ToVDFComponent()
		{
			if (!this.Project.Visible) return null;
			vdDocumentComponent comp = new vdDocumentComponent();
			vdDocument doc = comp.Document;
			doc.FileProperties.CopyFrom(this.Document.FileProperties);
			bool matchprops = true;
			var tableDependecies = new vdTableDependeciesArgs(null, vdTableDependeciesArgs.TableTypes.All);
			this.GetTableDependecies(tableDependecies);

			// Table items in use are brought over. A same-named item already in the new document
			// is undeleted, and blocks also take the source's properties; otherwise a clone bound
			// to the new document is added.
			foreach (var item in tableDependecies.Layers)
			{
				var lt = doc.Layers.FindName(item.Name);
				if (lt != null)
					lt.Deleted = false;
				else
					doc.Layers.AddItem(item.Clone(doc) as vdLayer);
			}

			foreach (var item in tableDependecies.Blocks)
			{
				var lt = doc.Blocks.FindName(item.Name);
				if (lt != null)
				{
					lt.Deleted = false;
					if (matchprops)
						lt.MatchProperties(item, doc);
				}
				else
					doc.Blocks.AddItem(item.Clone(doc) as vdBlock);
			}

			foreach (var item in tableDependecies.TextStyles)
			{
				var lt = doc.TextStyles.FindName(item.Name);
				if (lt != null)
					lt.Deleted = false;
				else
					doc.TextStyles.AddItem(item.Clone(doc) as vdTextstyle);
			}

			foreach (var item in tableDependecies.DimStyles)
			{
				var lt = doc.DimStyles.FindName(item.Name);
				if (lt != null)
					lt.Deleted = false;
				else
					doc.DimStyles.AddItem(item.Clone(doc) as vdDimstyle);
			}

			foreach (var item in tableDependecies.LineTypes)
			{
				var lt = doc.LineTypes.FindName(item.Name);
				if (lt != null)
					lt.Deleted = false;
				else
					doc.LineTypes.AddItem(item.Clone(doc) as vdLineType);
			}

			foreach (var item in tableDependecies.HatchPatterns)
			{
				var lt = doc.HatchPatterns.FindName(item.Name);
				if (lt != null)
					lt.Deleted = false;
				else
					doc.HatchPatterns.AddItem(item.Clone(doc) as vdHatchPattern);
			}

			foreach (var item in tableDependecies.ImageDefs)
			{
				var lt = doc.Images.FindName(item.Name);
				if (lt != null)
					lt.Deleted = false;
				else
					doc.Images.AddItem(item.Clone(doc) as vdImageDef);
			}

			// Proxy classes missing from the new document are copied, matched by common name.
			foreach (var item in this.Document.ProxyClasses)
			{
				if (doc.ProxyClasses.FindName(item.CommonName) == null)
				{
					doc.ProxyClasses.Add(item.Clone());
				}
			}
			tableDependecies.Dispose();
			tableDependecies = null;

			// The running counter keeps each block name unique even when names repeat: the project
			// block starts with IFC_0_Project_, the first site block with IFC_1_Site_, and so on
			// in creation order.
			int APP_COUNTER = 0;
			vdBlock projectroot = doc.Blocks.Add($"IFC_{APP_COUNTER++}_Project_{this.Project.LongName}_{this.Project.Name}_{this.Project.Description}_{this.Project.IFCGlobalId}");
			foreach (vdIFCSite ifcsite in this.Project.Sites)
			{
				if (ifcsite.Deleted || !ifcsite.Visible) continue;
				vdBlock siteblk = doc.Blocks.Add($"IFC_{APP_COUNTER++}_Site_{ifcsite.LongName}_{ifcsite.Name}_{ifcsite.Description}_{ifcsite.IFCGlobalId}");

				for (int i = 0; i < ifcsite.Buildings.Count; i++)
				{
					vdIFCBuilding ifcbuilding = ifcsite.Buildings[i];
					if (ifcbuilding.Deleted || !ifcbuilding.Visible) continue;
					vdBlock buildingblk = doc.Blocks.Add($"IFC_{APP_COUNTER++}_Building_{ifcbuilding.LongName}_{ifcbuilding.Name}_{ifcbuilding.Description}_{ifcbuilding.IFCGlobalId}");
					for (int j = 0; j < ifcbuilding.BuildingStoreys.Count; j++)
					{
						vdIFCBuildingStorey ifcbuildingstorey = ifcbuilding.BuildingStoreys[j];
						if (ifcbuildingstorey.Deleted || !ifcbuildingstorey.Visible) continue;
						vdBlock buildingstoreyblk = doc.Blocks.Add($"IFC_{APP_COUNTER++}_BuildingStorey_{ifcbuildingstorey.LongName}_{ifcbuildingstorey.Name}_{ifcbuildingstorey.Description}_{ifcbuildingstorey.IFCGlobalId}");

						foreach (vdIFCProduct product in ifcbuildingstorey.Products)
						{
							if (product == null || product.Deleted || !product.Visible) continue;
							vdBlock productblk = doc.Blocks.Add($"IFC_{APP_COUNTER++}_{product.IFCType}_{product.Name}_{product.Description}_{product.IFCGlobalId}");

							var ents = product.Explode();

							foreach (vdFigure item in ents)
							{
								// Proxy figures are exploded one level further, so the product
								// block holds their pieces rather than the proxy itself.
								if (item is IvdProxyFigure)
								{
									var explodes = item.Explode();
									foreach (vdFigure subitem in explodes)
									{
										productblk.Entities.AddItem(subitem);
									}
								}
								else
									productblk.Entities.AddItem(item);
							}
							buildingstoreyblk.Entities.AddItem(new vdInsert(doc, productblk, new gPoint(), 0.0, 1, 1, 1));
						}
						buildingblk.Entities.AddItem(new vdInsert(doc, buildingstoreyblk, new gPoint(), 0.0, 1, 1, 1));
					}
					siteblk.Entities.AddItem(new vdInsert(doc, buildingblk, new gPoint(), 0.0, 1, 1, 1));
				}

				foreach (vdIFCProduct product in ifcsite.Products)
				{
					if (product == null || product.Deleted || !product.Visible) continue;
					vdBlock productblk = doc.Blocks.Add($"IFC_{APP_COUNTER++}_{product.IFCType}_{product.Name}_{product.Description}_{product.IFCGlobalId}");
					foreach (var item in product.Explode())
					{
						if (item is IvdProxyFigure)
						{
							var explodes = item.Explode();
							foreach (vdFigure subitem in explodes)
							{
								productblk.Entities.AddItem(subitem);
							}
						}
						else
							productblk.Entities.AddItem(item);
					}
					siteblk.Entities.AddItem(new vdInsert(doc, productblk, new gPoint(), 0.0, 1, 1, 1));
				}
				projectroot.Entities.AddItem(new vdInsert(doc, siteblk, new gPoint(), 0.0, 1, 1, 1));
			}

			doc.Model.Entities.AddItem(new vdInsert(doc, projectroot, new gPoint(), 0.0, 1, 1, 1));
			return comp;
		}

		/// <summary>
		/// Returns the ToVDFComponent document as a byte array, optionally compressed, or null when
		/// there is no component or no stream. The component is disposed once it has been streamed.
		/// </summary>
		public object ToVDFStreamData(bool compress)
		{
			vdDocumentComponent comp = this.ToVDFComponent();
			if (comp == null) return null;
			MemoryStream stream = comp.Document.ToStream(compress);
			comp.Dispose();
			if (stream == null) return null;
			return stream.ToArray();
		}
		#endregion

		#region DrawFigure

		/// <summary>
		///  This property indicate how the object will draw in 3 dimensional modes
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override VectorDraw.Render.Draw3DFlagEnum Draw3DFlag
		{
			get
			{
				return VectorDraw.Render.Draw3DFlagEnum.DrawPerEntity;
			}
		}

		/// <summary>
		/// Virtual function that draws this instance
		/// </summary>
		/// <param name="render">An instance implementing IvdRender interface that is the render to draw this methos</param>
		public override VectorDraw.Render.vdRender.DrawStatus Draw(VectorDraw.Render.vdRender render)
		{
			lock (this)
			{
				// With an OpenGL render, pending work is flushed both before and after this figure
				// draws.
				IvdOpenGLRender gl = render.OpenGLRender;
				if (gl != null)
				{
					gl.Flush(-1);
				}
				vdEntities ents = GetAllEntities(true);

				vdRenderGlobalProperties.EdgeEffectFlag edgeEffect = render.GlobalProperties.EdgeEffect;
				// A non-default edge effect from RenderProperties overrides the render's own for
				// this draw only; the saved value is put back below.
				if (this.RenderProperties.EdgeEffect != default(vdRenderGlobalProperties.EdgeEffectFlag))
				{
					render.GlobalProperties.EdgeEffect = this.RenderProperties.EdgeEffect;
				}

				// In Document selection mode, this figure is pushed onto the render's draw figure
				// list while its entities draw and popped afterwards.
				if (this.RenderProperties.SelectionMode == vdIFCRenderProperties.SelectionFlag.Document)
				{
					render.PushDrawFigureList(this);
				}

				if (gl != null)
				{
					// The OpenGL path draws the scene only when edge drawing and blending are both
					// off; otherwise this method draws no entities for OpenGL.
					if (!render.IsDrawEdgeOn && !render.IsBlendingOn)
					{
						vdEntities.DrawScene(Document, null, null, ents, render, false);
					}
				}
				else
				{
					ifcrender.DrawEntities(ents, render);
				}

				if (this.RenderProperties.SelectionMode == vdIFCRenderProperties.SelectionFlag.Document)
				{
					render.PopDrawFigureList();
				}

				render.GlobalProperties.EdgeEffect = edgeEffect;

				// Without a license, the evaluation text is drawn unless the render already has
				// such text.
				if (render.GlobalProperties.GetEvTxt() == null && !LicManager.IsLicensed(typeof(vdIFCComponent)))
				{
					render.DrawEvTxt("IFC Evaluation");
				}
				if (gl != null)
					gl.Flush(-1);
				return render.StatusDraw;
			}
		}

		#endregion

		#region IvdFiguerIFC
		[System.ComponentModel.Editor(typeof(VectorDraw.Professional.Dialogs.vdDialogEditor), typeof(UITypeEditor))]
		[VectorDraw.Serialize.GlobalizedCategory("IFC")]
		public vdIFCProject Project { get { return this.mproject; } }
		#endregion

		#region Focues
		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
		}

		/// <summary>
		/// In Document selection mode, or when there are no entities, nothing is added and the
		/// method returns true. Otherwise every entity, visible or not, is added to the set on its
		/// own and the method returns false.
		/// </summary>
		public override bool AddToSelection(VectorDraw.Professional.vdCollections.vdSelection set, bool checkExisting, vdSelection.AddItemCheck checking)
		{
			if (RenderProperties.SelectionMode == vdIFCRenderProperties.SelectionFlag.Document)
			{
				return true;
			}
			var ents = GetAllEntities(false);
			if (ents.Count == 0)
				return true;

			foreach (var item in ents)
			{
				set.AddItem(item, checkExisting, checking);
			}

			return false;
		}
		#endregion


		#region Misc
		/// <summary>
		/// Called by derived class to assign the ownership of Owner instance. 
		/// </summary>
		/// <param name="owner">Owner of this.</param>
		public override void InternalSetOwner(VectorDraw.Professional.vdObjects.vdBaseObject owner)
		{
			// The project is owned by this figure while this figure has an owner, and by nothing
			// once that owner is cleared, as Dispose does.
			base.InternalSetOwner(owner);
			vdBaseObject projectOwner = owner == null ? null : this;
			if (Project != null)
			{
				Project.InternalSetOwner(projectOwner);
			}
		}

		/// <summary>
		/// On attaching to a document, sets the figure defaults, hands the document to the project
		/// and registers the project if this figure is registered. It then adds the IFC helper
		/// types to the activator and the proxy classes, so they can be created when a file is
		/// read.
		/// </summary>
		protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
		{
			base.OnDocumentSelected(document);
			UtilsForOpen.EnsureFigureDocumentDefaults(this);
			Project.SetUnRegisterDocument(document);
			if (IsDocumentRegister)
				Project.Register();
			if (document != null)
			{
				document.Activator.AddType(typeof(vdIFCRenderProperties));
				document.ProxyClasses.Add(typeof(vdIFCRenderProperties));
				document.Activator.AddType(typeof(vdAddress));
				document.ProxyClasses.Add(typeof(vdAddress));
				document.Activator.AddType(typeof(vdIFCProduct));
				document.ProxyClasses.Add(typeof(vdIFCProduct));
				document.Activator.AddType(typeof(vdProductGroup));
				document.ProxyClasses.Add(typeof(vdProductGroup));
				document.Activator.AddType(typeof(vdSectionPath));
				document.ProxyClasses.Add(typeof(vdSectionPath));
				document.Activator.AddType(typeof(vdSectionRevolved));
				document.ProxyClasses.Add(typeof(vdSectionRevolved));

				document.Activator.AddType(typeof(vdIFCUnit));
				document.ProxyClasses.Add(typeof(vdIFCUnit));
				document.Activator.AddType(typeof(vdIFCUnits));
				document.ProxyClasses.Add(typeof(vdIFCUnits));

				// A pending Placement matrix is applied once to every entity and then cleared, so
				// a later selection does not transform the entities again.
				if (mworldmatrix != null && !mworldmatrix.IsUnitMatrix())
				{
					foreach (var item in GetAllEntities(false))
					{
						item.Transformby(mworldmatrix);
					}
				}
				mworldmatrix = null;
			}
		}
		#endregion

		/// <summary>
		/// Lowest z of the bounding box.
		/// </summary>
		[VectorDraw.Serialize.GlobalizedCategory("IFC")]
		public double Elevation => BoundingBox.Min.z;
	}
}
