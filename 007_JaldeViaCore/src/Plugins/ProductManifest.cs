/*
 * Manifest for a product distribution, listing product families, products by part number and
 * hardware revision, and reference designs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;

namespace JaldeVia.Core.Plugins
{
  /// <summary>
  /// A manifest file is included in all distributions of products supported
  /// by RICBox.exe and is the mechanism by which RICBox knows what products
  /// it contains.  
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class ProductManifest : Manifest
  {
    /// <summary>
    /// Alias for Name, so setting either property changes both.
    /// </summary>
    public string MarketingName { get => Name; set => Name = value; }
    public string ProductFamily { get; set; }
    public IList<string> ProductFamilies { get; set; } = new List<string>();
    public IList<Product> Products { get; set; } = new List<Product>();
    public IList<ReferenceDesign> ReferenceDesigns { get; set; } = new List<ReferenceDesign>();

    [ExcludeFromCodeCoverage]
    public class Product
    {
      public string ProductFamily { get; set; }
      public string PartNumber { get; set; }
      public string HardwareRevision { get; set; }
      public string DisplayString { get; set; }
      public string Description { get; set; }

      public override string ToString()
      {
        // Falls back from DisplayString to PartNumber, then to the type name when both are null.
        return DisplayString ?? PartNumber ?? base.ToString();
      }
    }

    [ExcludeFromCodeCoverage]
    public class ReferenceDesign
    {
      public string Name { get; set; }
      public string Description { get; set; }
      public string Filename { get; set; }
      /// <summary>
      /// Splits Description into lines after turning CRLF into LF, so Description must be non-null;
      /// it is excluded from JSON because it is derived.
      /// </summary>
      [JsonIgnore]
      public IList<string> Notes => Description.Replace("\r\n", "\n").Split("\n").ToList();
    }
  }
}
