using System.Net;
using System.Windows.Forms;

namespace RALVEVIK
{
    /// <summary>
    /// Text box holding one IPv4 address
    /// </summary>
    class IPv4BoxControl : TextBox
    {
        /// <summary>the address typed in the box, or null when the text is not an IPv4 address</summary>
        public IPAddress IPAddress
        {
            get
            {
                IPAddress address;
                if (IPAddress.TryParse(Text, out address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    return address;
                return null;
            }
            set
            {
                Text = value == null ? "" : value.ToString();
            }
        }
    }
}
