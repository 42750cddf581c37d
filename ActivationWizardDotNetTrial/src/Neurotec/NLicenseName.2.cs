/*
 * Identifies one licensable product by numeric id and names, with equality, hashing and ordering
 * all keyed on id plus long name, and derives the name string used when obtaining and releasing
 * its license.
 */
using System;
using System.Linq;

namespace Neurotec
{
    public class NLicenseName : IComparable

    {
        public NLicenseName(uint productId, string shortName, string longName)
        {
            Id = productId;
            ShortName = shortName;
            LongName = longName;
        }

        public uint Id { get; private set; }
        public string ShortName { get; private set; }
        public string LongName { get; private set; }

        public override bool Equals(object obj)
        {
            NLicenseName item = obj as NLicenseName;

            if (item == null)
            {
                return false;
            }

            // ShortName is ignored, so two entries with the same id and long name are equal even
            // if their short names differ.
            return (this.Id == item.Id && item.LongName == this.LongName);
        }

        public override int GetHashCode()
        {
            // The hash is built from the same two fields as Equals, so equal names hash alike.
            return string.Format("Id: {0}, LongName: {1}", this.Id, this.LongName).GetHashCode();
        }

        public string ObtainName
        {
            get
            {
                // Long names containing concurrent in any case use the short name as is; all
                // others get a prefix, so short name X becomes SingleComputerLicense:X.
                if (this.LongName.ToLower().Contains("concurrent"))
                {
                    return this.ShortName;
                }
                else
                {
                    return string.Format("{0}:{1}", "SingleComputerLicense", this.ShortName);
                }
            }
        }

        public virtual int CompareTo(object obj)
        {
            if (obj is NLicenseName)
            {
                NLicenseName l = (NLicenseName)obj;

                int result = this.Id.CompareTo(l.Id);
                // Orders by id, then by long name; a null or any other type throws
                // ArgumentException.
                return result != 0 ? result : string.Compare(this.LongName, l.LongName);
            }
            else
                throw new ArgumentException("object is not a NLicenseName");
        }

        public override string ToString()
        {
            return this.LongName;
        }

    }
}
