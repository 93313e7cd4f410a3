/*
 * Shared helpers for the test classes. They find data files beside the test assembly, create a
 * fresh host document that can gather its GenericError messages into a caller's list, and open an
 * IFC file into it through vdIFCComponent.Open. They also walk the spatial tree for products and
 * name unique temporary files. Open builds on NewDocument, so every opened IFC document gets a
 * host document of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using vdIFC;
using VectorDraw.Professional.Components;
using VectorDraw.Professional.vdObjects;

namespace vdTests
{
    /// <summary>
    /// Opens IFC files the way the host does: a new host document, its errors collected, and
    /// vdIFCComponent.Open.
    /// </summary>
    static class IfcTestHelpers
    {
        public static string Data(string name)
        {
            // The path is built from the assembly's base directory, not the working directory, so
            // the data folder must be copied beside the test binaries.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public static vdDocument NewDocument(List<string> errors = null)
        {
            vdDocument document = new vdDocumentComponent().Document;
            // With a null list no handler is attached, and errors are not collected anywhere.
            if (errors != null)
                document.GenericError += (sender, module, message) => errors.Add(message);
            return document;
        }

        public static vdIFCDocument Open(string path, List<string> errors = null)
        {
            return vdIFCComponent.Open(NewDocument(errors), path);
        }

        /// <summary>Every product of every site, building and storey.</summary>
        public static IEnumerable<vdIFCProduct> Products(vdIFCDocument ifc)
        {
            // For each site, its own products come first, then the products of each storey of each
            // building; products held directly by a building are not visited.
            foreach (vdIFCSite site in ifc.Project.Sites)
            {
                foreach (vdIFCProduct p in site.Products)
                    yield return p;
                foreach (vdIFCBuilding building in site.Buildings)
                    foreach (vdIFCBuildingStorey storey in building.BuildingStoreys)
                        foreach (vdIFCProduct p in storey.Products)
                            yield return p;
            }
        }

        public static string TempFile(string extension)
        {
            // The GUID in "N" form (32 hex digits, no dashes) keeps names apart across tests;
            // nothing here deletes the files.
            return Path.Combine(Path.GetTempPath(), "vdtests_" + Guid.NewGuid().ToString("N") + extension);
        }
    }
}
