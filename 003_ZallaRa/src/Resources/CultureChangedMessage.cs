/*
 * Holds a new CultureInfo, built from a culture name or passed in directly, for whoever receives
 * it.
 */
using System.Globalization;

namespace ZallaRa.Resources
{
	public class CultureChangedMessage
	{
		public CultureInfo NewCultureInfo { get; private set; }

		public CultureChangedMessage(string lngName) : this(new CultureInfo(lngName))
		{
		}

		public CultureChangedMessage(CultureInfo newCultureInfo)
		{
			NewCultureInfo = newCultureInfo;
		}
	}
}
