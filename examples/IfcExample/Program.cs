/*
 * Console host for vdIFCComponent. It creates a VectorDraw document, sends the document's
 * GenericError events to the console and opens the IFC file named by the second argument. The
 * "open" command prints the project tree: its sites, buildings and storeys, and the products of
 * the sites and storeys with their connections and property groups. Any other command saves the
 * opened IFC document to the third argument, in the IFC version named by the optional fourth. Exit
 * codes are 2 for bad usage, 1 for a failed open or save and 0 for success.
 */
using System;
using vdIFC;
using VectorDraw.Professional.Components;
using VectorDraw.Professional.vdObjects;

namespace IfcExample
{
    /// <summary>
    /// Does the host's part and no more: creates a host document, prints the errors it raises and
    /// opens, saves or converts an IFC file through vdIFCComponent.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The "open" command needs only the input file, but every other command also needs an
            // output path. So "save in.ifc" with two arguments falls through to the usage message.
            if (args.Length < 2 || (args[0] != "open" && args.Length < 3))
            {
                Console.WriteLine("usage: IfcExample open FILE.ifc | save IN.ifc OUT.ifc [IFC4|IFC3] | native IN.ifc OUT.vdml");
                return 2;
            }
            vdDocument document = new vdDocumentComponent().Document;
            // The handler is attached before Open so that errors raised while the file is read
            // also reach the console.
            document.GenericError += (sender, module, message) => Console.WriteLine("error: " + module + ": " + message);
            vdIFCDocument ifcdocument = vdIFCComponent.Open(document, args[1]);
            // Open returning null is treated as failure and gives exit code 1 before any command
            // runs.
            if (ifcdocument == null)
            {
                Console.WriteLine("could not open " + args[1]);
                return 1;
            }
            if (args[0] == "open")
            {
                Print(ifcdocument);
                return 0;
            }
            vdIFCExportProperties exportprops = new vdIFCExportProperties();
            // Enum.Parse is called with ignoreCase true, so "ifc4" matches as well as "IFC4". A
            // name that is not a member of IFCVersionEnum throws ArgumentException, which nothing
            // catches.
            if (args.Length > 3)
                exportprops.IFCVersion = (IFCVersionEnum)Enum.Parse(typeof(IFCVersionEnum), args[3], true);
            bool saved = vdIFCComponent.Save(ifcdocument, args[2], exportprops);
            Console.WriteLine((saved ? "saved " : "could not save ") + args[2]);
            return saved ? 0 : 1;
        }

        /// <summary>
        /// Walks the tree project, sites, buildings, storeys. Site products are listed two spaces
        /// in and storey products six spaces in, and each deeper level adds two spaces.
        /// </summary>
        static void Print(vdIFCDocument ifcdocument)
        {
            vdIFCProject project = ifcdocument.Project;
            Console.WriteLine("schema: " + ifcdocument.FILE_SCHEMA);
            Console.WriteLine("length units: " + ifcdocument.LUnits);
            Console.WriteLine("project: " + project.Name);
            foreach (vdIFCSite site in project.Sites)
            {
                Console.WriteLine("site: " + site.Name + ", products: " + site.Products.Count);
                PrintProducts(site.Products, "  ");
                foreach (vdIFCBuilding building in site.Buildings)
                {
                    Console.WriteLine("  building: " + building.Name);
                    foreach (vdIFCBuildingStorey storey in building.BuildingStoreys)
                    {
                        Console.WriteLine("    storey: " + storey.Name + ", products: " + storey.Products.Count);
                        PrintProducts(storey.Products, "      ");
                    }
                }
            }
        }

        static void PrintProducts(vdIFCProducts products, string indent)
        {
            foreach (vdIFCProduct product in products)
            {
                Console.WriteLine(indent + product.IFCType + " '" + product.Name + "' " + product.IFCGlobalId + ", entities: " + product.Entities.Count);
                // Connections can be null for a product, so it is checked before the type and name
                // of each connected product are listed.
                if (product.Connections != null)
                    foreach (vdIFCProduct connection in product.Connections)
                        Console.WriteLine(indent + "  connection: " + connection.IFCType + " '" + connection.Name + "'");
                foreach (vdIFCProperties properties in product.PropertiesGroup)
                    Console.WriteLine(indent + "  properties: " + properties.Name);
            }
        }
    }
}
