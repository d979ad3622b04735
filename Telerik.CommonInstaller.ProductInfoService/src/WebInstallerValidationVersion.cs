/*
 * Minimum web installer version, read from the MinVersion attribute of a ValidationVersion root
 * element and parsed into a System.Version on each read.
 */
using System;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  [XmlRoot("ValidationVersion")]
  public class WebInstallerValidationVersion
  {
    /// <summary>
    /// A missing attribute makes this getter throw instead of returning null.
    /// </summary>
    public Version MinVersion
    {
      get { return new Version(MinVersionAsString); }
    }

    [XmlAttribute("MinVersion")]
    public string MinVersionAsString { get; set; }
  }
}
