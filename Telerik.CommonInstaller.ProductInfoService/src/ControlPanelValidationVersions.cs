/*
 * Holds the minimum and latest control panel versions, which are read as string attributes of a
 * ControlPanelValidationVersions element and exposed as parsed System.Version values.
 */
using System;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  [XmlRoot("ControlPanelValidationVersions")]
  public class ControlPanelValidationVersions
  {
    /// <summary>
    /// Parsed anew on every read, so a missing attribute makes new Version throw and a malformed
    /// one throws as well; "2.1" gives Major 2 and Minor 1.
    /// </summary>
    public Version MinVersion
    {
      get { return new Version(MinVersionAsString); }
    }

    [XmlAttribute("MinVersion")]
    public string MinVersionAsString { get; set; }

    public Version LatestVersion
    {
      get { return new Version(LatestVersionAsString); }
    }

    [XmlAttribute("LatestVersion")]
    public string LatestVersionAsString { get; set; }
  }
}
