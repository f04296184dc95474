/*
 * Subclasses AxHost only to reach its protected static GetIPictureFromPicture, turning a
 * System.Drawing Image into an OLE IPictureDisp.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PrineVio
{
	/// <summary>
	/// Summary description for MyAxHost.
	/// </summary>
	public class MyAxHost:AxHost
	{
		public MyAxHost():base("59EE46BA-677D-4d20-BF10-8D8067CB8B33")
		{
		}
		public stdole.IPictureDisp IPictureDisp(Image image)
		{
			stdole.IPictureDisp ipic = (stdole.IPictureDisp)GetIPictureFromPicture(image);
			return ipic;
		}
	}
}
