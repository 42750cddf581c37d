/*
 * Identifies a license product by numeric id, short name and long name, with its license type.
 * Equality and hashing use only the id and long name, ordering uses only the id, and ObtainName
 * builds the name string from the short name depending on whether the long name mentions
 * concurrent use.
 */
using Neurotec.Licensing;
using System;

namespace Neurotec
{
	public class NLicenseName : IComparable
	{
		/// <summary>
		/// Takes the license type from the first entry in the global license name list with the
		/// same id and long name; with no match it keeps its default value.
		/// </summary>
		public NLicenseName(UInt32 productId, string shortName, string longName)
		{
			this.Id = productId;
			this.ShortName = shortName;
			this.LongName = longName;
			foreach (NLicenseName item in NLicenseNameList.GetLicenseNameList())
			{
				if (item.Equals(this))
				{
					this.LicenseType = item.LicenseType;
					break;
				}
			}
		}

		public NLicenseName(UInt32 productId, string shortName, string longName, NLicenseType licenseType)
		{
			this.Id = productId;
			this.ShortName = shortName;
			this.LongName = longName;
			this.LicenseType = licenseType;
		}

		public UInt32 Id { get; private set; }

		public string ShortName { get; private set; }

		public string LongName { get; private set; }

		public NLicenseType LicenseType { get; private set; }

		public override bool Equals(object obj)
		{
			NLicenseName item = obj as NLicenseName;
			if (item == null)
				return false;

			// The short name is ignored, so two entries differing only in short name are equal.
			return this.Id == item.Id && item.LongName == this.LongName;
		}

		/// <summary>
		/// Hashes the same id and long name that Equals compares, keeping equal objects on equal
		/// hash codes.
		/// </summary>
		public override int GetHashCode()
		{
			return string.Format("Id: {0}, LongName: {1}", this.Id, this.LongName).GetHashCode();
		}

		public string ObtainName
		{
			get
			{
				// The check is case-insensitive, so a long name with "Concurrent" returns the
				// short name alone; otherwise short name "X" becomes "SingleComputerLicense:X".
				if (LongName.ToLower().Contains("concurrent"))
					return ShortName;

				return string.Format("{0}:{1}", "SingleComputerLicense", this.ShortName);
			}
		}

		/// <summary>
		/// Orders by id alone, so entries with equal ids compare as 0 even when Equals is false; a
		/// non-NLicenseName argument throws.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			if (obj is NLicenseName)
			{
				NLicenseName item = (NLicenseName)obj;
				return this.Id.CompareTo(item.Id);
			}
			else
			{
				throw new ArgumentException("object is not a NLicenseName");
			}
		}

		public override string ToString()
		{
			return this.LongName;
		}
	}
}
