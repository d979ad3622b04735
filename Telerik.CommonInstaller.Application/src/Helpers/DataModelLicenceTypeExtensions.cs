/*
 * Converts license types between the data-layer enum, the application-layer enum and the website
 * enum, and parses a name string into the data-layer enum without regard to case. Each mapping
 * covers Free, Purchased or Purchase, and Trial. Any other value, and any string that does not
 * parse, ends in NotSupportedException.
 */
using System;
using DataModelLicenseTypeEnum = Telerik.CommonInstaller.DataModels.LicenseType;
using WebsiteLicenseTypeEnum = Telerik.WebSite.Data.LicenseType;

namespace Telerik.CommonInstaller.Application.Helpers
{
	static class DataModelLicenceTypeExtensions
	{
		public static DataModel.LicenseType GetApplicationLayerLicenseType(this DataModelLicenseTypeEnum dataModelLicenseType)
		{
			switch (dataModelLicenseType)
			{
				case DataModelLicenseTypeEnum.Free:
					return DataModel.LicenseType.Free;

				case DataModelLicenseTypeEnum.Purchased:
					// The data-layer and website enums call this value Purchased while the
					// application layer calls it Purchase, so the names differ across the mapping.
					return DataModel.LicenseType.Purchase;

				case DataModelLicenseTypeEnum.Trial:
					return DataModel.LicenseType.Trial;
			}

			throw new NotSupportedException();
		}

		public static WebsiteLicenseTypeEnum ToWebsiteLicenseType(this DataModel.LicenseType dataModelLicenseType)
		{
			switch (dataModelLicenseType)
			{
				case DataModel.LicenseType.Free:
					return WebsiteLicenseTypeEnum.Free;
				case DataModel.LicenseType.Purchase:
					return WebsiteLicenseTypeEnum.Purchased;
				case DataModel.LicenseType.Trial:
					return WebsiteLicenseTypeEnum.Trial;
			}

			throw new NotSupportedException();
		}

		public static DataModel.LicenseType GetApplicationLayerLicenseType(this WebsiteLicenseTypeEnum licenseType)
		{
			switch (licenseType)
			{
				case WebsiteLicenseTypeEnum.Free:
					return DataModel.LicenseType.Free;

				case WebsiteLicenseTypeEnum.Purchased:
					return DataModel.LicenseType.Purchase;

				case WebsiteLicenseTypeEnum.Trial:
					return DataModel.LicenseType.Trial;
			}

			throw new NotSupportedException();
		}

		public static DataModelLicenseTypeEnum ToDataLayerLicenseType(this WebsiteLicenseTypeEnum dataModelLicenseType)
		{
			switch (dataModelLicenseType)
			{
				case WebsiteLicenseTypeEnum.Free:
					return DataModelLicenseTypeEnum.Free;
				case WebsiteLicenseTypeEnum.Purchased:
					return DataModelLicenseTypeEnum.Purchased;
				case WebsiteLicenseTypeEnum.Trial:
					return DataModelLicenseTypeEnum.Trial;
			}

			throw new NotSupportedException();
		}

		public static DataModelLicenseTypeEnum ToDataLayerLicenseType(this string dataModelLicenseType)
		{
			return ParseEnum<DataModelLicenseTypeEnum>(dataModelLicenseType);
		}

		public static DataModel.LicenseType GetApplicationLayerLicenseType(this string licenseType)
		{
			// Parses into the data-layer enum first and then maps that result, so "trial" becomes
			// data-layer Trial and then application-layer Trial.
			return ParseEnum<DataModelLicenseTypeEnum>(licenseType).GetApplicationLayerLicenseType();
		}

		private static TEnum ParseEnum<TEnum>(this string value)
			where TEnum : struct, IConvertible
		{
			try
			{
				// Parsing ignores case. Any exception from Enum.Parse, such as for a null or
				// unknown name, is replaced by NotSupportedException, so callers see one exception
				// type.
				return (TEnum)Enum.Parse(typeof(TEnum), value, true);
			}
			catch
			{
				throw new NotSupportedException();
			}
		}
	}
}
