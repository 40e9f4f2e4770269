// Stand-in for the client library of the device service: the licence answer. The stand-in service
// always answers with a licence that is not valid.
using System;

namespace Garlatix.Landerex.ServiceController
{
	/// <summary>
	/// The licence the service holds for this installation.
	/// </summary>
	public class LicenseInfo
	{
		public bool IsValid { get; private set; }
		public string UserName { get; private set; }
		public string CompanyName { get; private set; }
		public string Address { get; private set; }
		public string LicenseKey { get; private set; }
		/// <summary>
		/// Null for a licence without an end.
		/// </summary>
		public DateTime? ExpiryDate { get; private set; }
		public bool IsFree { get; private set; }

		public LicenseInfo(bool isValid, string userName, string companyName, string address, string licenseKey, DateTime? expiryDate, bool isFree)
		{
			this.IsValid = isValid;
			this.UserName = userName;
			this.CompanyName = companyName;
			this.Address = address;
			this.LicenseKey = licenseKey;
			this.ExpiryDate = expiryDate;
			this.IsFree = isFree;
		}
	}
}
