/*
 * Presents an IPv4 address as four separate text boxes (uiNumTextBox_IP1 to IP4) and exposes it as
 * a dotted string, an IPAddress and four per-octet bytes. Nothing is cached: every read of Text,
 * IPAddress or IP1..IP4 rebuilds the address from the box text through GetIPAddress, and every
 * write goes through SetIPAddressText and SetIPAddress, which fill or clear all four boxes
 * together. IsValidSubnetMask and IsValidIPAddress read the IPAddress property, so they check
 * whatever the boxes hold at the moment of the call. The key and text-change handlers move focus
 * between neighbouring boxes, and every method passes caught exceptions to
 * CMAException.ThrowException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using System.Net.Sockets;

using MAWorks.Function.Common;

namespace MAWorks.Presentation.PropertySetting
{
    /// <summary>
    /// Interaction logic for IPAddressBox.xaml
    /// </summary>
    public partial class IPAddressBox : UserControl
    {
        #region - TextBox

        /// <summary>
        /// IP address string.
        /// </summary>
        public string Text
        {
            get
            {
                return GetIPAddressText();
            }

            set
            {
                // A string that does not parse produces a null address, which clears all four
                // boxes rather than leaving the old values.
                SetIPAddressText(value);
            }
        }

        /// <summary>
        /// IP address.
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                // Parsed afresh from the box text on each read, so two reads can differ if the
                // user edits in between.
                return GetIPAddress();
            }

            set
            {
                // A null or non-IPv4 value clears the boxes instead of throwing.
                SetIPAddress(value);
            }
        }

        /// <summary>
        /// IP 1 value.
        /// </summary>
        public byte? IP1
        {
            get
            {
                IPAddress objIPAddress;
                byte? iIP1;

                iIP1 = null;

                // Reading this property reparses all four boxes; the octet is available only when
                // every box holds a valid byte, otherwise null is returned.
                objIPAddress = this.IPAddress;
                if (objIPAddress != null)
                {
                    // GetAddressBytes returns network order, so index 0 is the leftmost octet.
                    iIP1 = objIPAddress.GetAddressBytes()[0];
                }

                return iIP1;
            }
        }

        /// <summary>
        /// IP 2 value.
        /// </summary>
        public byte? IP2
        {
            get
            {
                IPAddress objIPAddress;
                byte? iIP2;

                iIP2 = null;

                objIPAddress = this.IPAddress;
                if (objIPAddress != null)
                {
                    iIP2 = objIPAddress.GetAddressBytes()[1];
                }

                return iIP2;
            }
        }

        /// <summary>
        /// IP 3 value.
        /// </summary>
        public byte? IP3
        {
            get
            {
                IPAddress objIPAddress;
                byte? iIP3;

                iIP3 = null;

                objIPAddress = this.IPAddress;
                if (objIPAddress != null)
                {
                    iIP3 = objIPAddress.GetAddressBytes()[2];
                }

                return iIP3;
            }
        }

        /// <summary>
        /// IP 4 value.
        /// </summary>
        public byte? IP4
        {
            get
            {
                IPAddress objIPAddress;
                byte? iIP4;

                iIP4 = null;

                objIPAddress = this.IPAddress;
                if (objIPAddress != null)
                {
                    // Index 3 is the rightmost octet, e.g. 1 for 192.168.0.1.
                    iIP4 = objIPAddress.GetAddressBytes()[3];
                }

                return iIP4;
            }
        }

        #endregion

        #region - Class

        /// <summary>
        /// Constructor.
        /// </summary>
        public IPAddressBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Check subnet mask validation.
        /// </summary>
        /// <returns>Succeeded.</returns>
        /// <remarks>Check a subnet mask for validation.</remarks>
        public bool IsValidSubnetMask()
        {
            Boolean boIsValid;
            Boolean boIsZeroFound;

            // Assumed valid until the null and all-zero or all-one checks, or the bit scan below,
            // reject it.
            boIsValid = true;
            boIsZeroFound = false;

            try
            {
                // Not null, 0.0.0.0 and 255.255.255.255 are not allowed.
                if (this.IPAddress == null
                    || "0.0.0.0" == this.IPAddress.ToString()
                    || "255.255.255.255" == this.IPAddress.ToString())
                {
                    boIsValid = false;
                    return boIsValid;
                }


                // Each bit must be 1 and then 0 from left to right.
                String strBinaryIP;
                String strTmp;
                strTmp = "";
                for (int i = 0; i < 4; i++)
                {
                    strBinaryIP = "00000000";
                    // Convert.ToString with base 2 drops leading zeros, e.g. 10 gives "1010", so
                    // eight zeros are prefixed before the last eight characters are kept.
                    strBinaryIP += Convert.ToString(this.IPAddress.GetAddressBytes()[i], 2);
                    strTmp += strBinaryIP.Substring(strBinaryIP.Length - "00000000".Length);
                }

                for (int i = 0; i < strTmp.Length; i++)
                {
                    if ('0' == strTmp[i])
                    {
                        boIsZeroFound = true;
                    }
                    else if ('1' == strTmp[i])
                    {
                        if (true == boIsZeroFound)
                        {
                            boIsValid = false;
                            break;
                        }
                    }
                }


            }
            catch(Exception objException)
            {
                CMAException.ThrowException(objException);
            }

            return boIsValid;
        }

        /// <summary>
        /// Check IP address and subnet mask validation.
        /// </summary>
        /// <param name="in_IsDefaultGateway">Is default gateway?</param>
        /// <param name="in_SubnetMask">Subnet mask.</param>
        /// <returns>Succeeded.</returns>
        /// <remarks>Check IP address and subnet mask validation.</remarks>
        public bool IsValidIPAddress(bool in_IsDefaultGateway, IPAddress in_SubnetMask)
        {
            Boolean boIsValid;

            // Stays true when the gateway case skips checking or when no mask is supplied and the
            // address passes the basic checks.
            boIsValid = true;

            try
            {
                // A missing address or 0.0.0.0 is allowed for default gateway.
                if (!in_IsDefaultGateway
                    || (this.IPAddress != null
                        && "0.0.0.0" != this.IPAddress.ToString()))
                {
                    // Not null, 0.0.0.0 and 255.255.255.255 are not allowed.
                    if (this.IPAddress == null
                        || "0.0.0.0" == this.IPAddress.ToString()
                        || "255.255.255.255" == this.IPAddress.ToString()
                        || 127 == this.IPAddress.GetAddressBytes()[0])
                    {
                        boIsValid = false;
                        return boIsValid;
                    }

                    // Without a mask only the basic checks apply; the mask itself is not validated
                    // here, so callers can use IsValidSubnetMask on the mask box first.
                    if (in_SubnetMask != null)
                    {
                        var objSubnetMaskBytes = in_SubnetMask.GetAddressBytes();
                        var objReverseSubnetMaskBytes = objSubnetMaskBytes.Reverse().ToArray();
                        uint iSubnetMask = BitConverter.ToUInt32(objReverseSubnetMaskBytes, 0);

                        // Inverting gives the host-part bits, e.g. 0xFFFFFF00 becomes 0x000000FF
                        // for a /24 mask.
                        uint iGatewayMask = ~iSubnetMask;

                        var objIPAddressBytes = this.IPAddress.GetAddressBytes();
                        var objReverseIPAddressBytes = objIPAddressBytes.Reverse().ToArray();
                        uint iIPAddress = BitConverter.ToUInt32(objReverseIPAddressBytes, 0);

                        if ((iIPAddress & iGatewayMask) == 0)
                        {
                            boIsValid = false;
                            return boIsValid;
                        }

                        if (iGatewayMask == (iIPAddress & iGatewayMask))
                        {
                            boIsValid = false;
                            return boIsValid;
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }

            return boIsValid;
        }


        /// <summary>
        /// Get IP address.
        /// </summary>
        /// <returns>IP address for successful processing, otherwise null.</returns>
        /// <remarks>Get IP address.</remarks>
        private IPAddress GetIPAddress()
        {
            IPAddress objIPAddress;

            objIPAddress = null;

            try
            {
                Boolean boIsSuccessful;
                Byte byIP1;
                Byte byIP2;
                Byte byIP3;
                Byte byIP4;

                            
                // Byte.TryParse accepts only values 0 to 255, so a blank box, a non-number or 256
                // stops the chain and the method returns null.
                boIsSuccessful = Byte.TryParse(uiNumTextBox_IP1.Text, out byIP1);
                if (boIsSuccessful)
                {
                    boIsSuccessful = Byte.TryParse(uiNumTextBox_IP2.Text, out byIP2);
                    if (boIsSuccessful)
                    {
                        boIsSuccessful = Byte.TryParse(uiNumTextBox_IP3.Text, out byIP3);
                        if (boIsSuccessful)
                        {
                            boIsSuccessful = Byte.TryParse(uiNumTextBox_IP4.Text, out byIP4);
                            if (boIsSuccessful)
                            {
                                String strIPAddress;
                                IPAddress objTmpIPAddress;

                                // Rebuilding from the parsed bytes normalizes the text, e.g. a box
                                // holding "010" contributes 10.
                                strIPAddress = String.Format("{0}.{1}.{2}.{3}",
                                                                byIP1, byIP2, byIP3, byIP4);

                                // The family and four-byte checks guarantee callers that index 0
                                // to 3 of GetAddressBytes exist.
                                boIsSuccessful = IPAddress.TryParse(strIPAddress, out objTmpIPAddress);
                                if (boIsSuccessful
                                        && AddressFamily.InterNetwork == objTmpIPAddress.AddressFamily
                                        && objTmpIPAddress.GetAddressBytes().Length == 4)
                                {
                                    objIPAddress = objTmpIPAddress;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }

            return objIPAddress;
        }

        /// <summary>
        /// Get IP address's string.
        /// </summary>
        /// <returns>IP address's string for successful processing, otherwise null.</returns>
        /// <remarks>Get IP address's string.</remarks>
        private String GetIPAddressText()
        {
            String strIPAddress;

            strIPAddress = null;

            try
            {
                // Separates a completely blank control (Empty) from a partly filled or invalid one
                // (null), so callers can treat "not entered" differently from "wrong".
                if (String.Empty == uiNumTextBox_IP1.Text
                    && String.Empty == uiNumTextBox_IP2.Text
                    && String.Empty == uiNumTextBox_IP3.Text
                    && String.Empty == uiNumTextBox_IP4.Text)
                {
                    strIPAddress = String.Empty;
                }
                else
                {
                    IPAddress objIPAddress;

                    objIPAddress = GetIPAddress();
                    if (objIPAddress != null)
                    {
                        strIPAddress = objIPAddress.ToString();
                    }
                    else
                    {
                        strIPAddress = null;
                    }
                }
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }

            return strIPAddress;
        }

        /// <summary>
        /// Set IP address.
        /// </summary>
        /// <param name="in_IPAddress">IP address.</param>
        /// <remarks>Set IP address.</remarks>
        private void SetIPAddress(IPAddress in_IPAddress)
        {
            String strIP1;
            String strIP2;
            String strIP3;
            String strIP4;

            try
            {
                // Defaults to blanks so a null, IPv6 or otherwise non-four-byte address clears
                // every box.
                strIP1 = String.Empty;
                strIP2 = String.Empty;
                strIP3 = String.Empty;
                strIP4 = String.Empty;

                if (in_IPAddress != null
                    && AddressFamily.InterNetwork == in_IPAddress.AddressFamily
                    && in_IPAddress.GetAddressBytes().Length == 4)
                {
                    strIP1 = in_IPAddress.GetAddressBytes()[0].ToString();
                    strIP2 = in_IPAddress.GetAddressBytes()[1].ToString();
                    strIP3 = in_IPAddress.GetAddressBytes()[2].ToString();
                    strIP4 = in_IPAddress.GetAddressBytes()[3].ToString();
                }

                // All four boxes are written even when clearing, so no octet from an earlier
                // address survives.
                uiNumTextBox_IP1.Text = strIP1;
                uiNumTextBox_IP2.Text = strIP2;
                uiNumTextBox_IP3.Text = strIP3;
                uiNumTextBox_IP4.Text = strIP4;
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }
        }

        /// <summary>
        /// Set IP address.
        /// </summary>
        /// <param name="in_strIPAddress">IP address.</param>
        /// <remarks>Set IP address.</remarks>
        private void SetIPAddressText(String in_strIPAddress)
        {
            IPAddress objIPAddress;

            objIPAddress = null;

            try
            {
                // The return value is ignored; on failure the out value is null, which clears the
                // boxes. A successfully parsed IPv6 string is also cleared by SetIPAddress.
                IPAddress.TryParse(in_strIPAddress, out objIPAddress);

                // Routed through the property setter so string and IPAddress writes share the same
                // box-filling logic.
                this.IPAddress = objIPAddress;
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }
        }

        /// <summary>
        /// Move the focus to previous text box.
        /// </summary>
        /// <param name="in_CurrentTextBox">Current text box.</param>
        /// <returns>Succeeded.</returns>
        /// <remarks>Move the focus to previous text box.</remarks>
        private Boolean MovePreviousIPTextBox(TextBox in_CurrentTextBox)
        {
            Boolean boIsSuccessful;

            boIsSuccessful = false;

            try
            {
                // From the first box there is no previous box, so false is returned and the caller
                // leaves the key unhandled.
                if (in_CurrentTextBox == uiNumTextBox_IP2)
                {
                    boIsSuccessful = uiNumTextBox_IP1.Focus();
                }
                else if (in_CurrentTextBox == uiNumTextBox_IP3)
                {
                    boIsSuccessful = uiNumTextBox_IP2.Focus();
                }
                else if (in_CurrentTextBox == uiNumTextBox_IP4)
                {
                    boIsSuccessful = uiNumTextBox_IP3.Focus();
                }
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }

            return boIsSuccessful;
        }

        /// <summary>
        /// Move the focus to next text box.
        /// </summary>
        /// <param name="in_CurrentTextBox">Current text box.</param>
        /// <returns>Succeeded.</returns>
        /// <remarks>Move the focus to next text box.</remarks>
        private Boolean MoveNextIPTextBox(TextBox in_CurrentTextBox)
        {
            Boolean boIsSuccessful;

            boIsSuccessful = false;

            try
            {
                // From the fourth box there is no next box, so false is returned.
                if (in_CurrentTextBox == uiNumTextBox_IP1)
                {
                    boIsSuccessful = uiNumTextBox_IP2.Focus();
                }
                else if (in_CurrentTextBox == uiNumTextBox_IP2)
                {
                    boIsSuccessful = uiNumTextBox_IP3.Focus();
                }
                else if (in_CurrentTextBox == uiNumTextBox_IP3)
                {
                    boIsSuccessful = uiNumTextBox_IP4.Focus();
                }
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }

            return boIsSuccessful;
        }

        /// <summary>
        /// PreviewKeyDown event for TextBoxes of the IP address.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        /// <remarks>This event handler is called when the event is occurred in WPF. </remarks>
        private void uiNumTextBox_IP_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                TextBox objTxtBox;

                // Shared by all four boxes; the sender identifies which box the key arrived in.
                objTxtBox = sender as TextBox;
                if (objTxtBox == null)
                {
                    return;
                }

                switch (e.Key)
                {
                    case Key.Left:
                        // Left jumps back only when nothing is selected and the caret is at the
                        // start; otherwise it moves the caret inside the box as usual.
                        if (objTxtBox.SelectionLength <= 0
                            && objTxtBox.SelectionStart == 0)
                        {
                            // Handled mirrors the focus result, so if no move happens the text box
                            // still processes the key.
                            e.Handled = MovePreviousIPTextBox(objTxtBox);
                        }
                        break;
                    case Key.Right:
                        // Right jumps forward only from the end of the text with no selection,
                        // e.g. caret after "168" in the second box.
                        if (objTxtBox.SelectionLength <= 0
                            && objTxtBox.SelectionStart == objTxtBox.Text.Length)
                        {
                            e.Handled = MoveNextIPTextBox(objTxtBox);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }
        }

        /// <summary>
        /// TextChanged event for TextBoxes of the IP address.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        /// <remarks>This event handler is called when the event is occurred in WPF. </remarks>
        private void uiNumTextBox_IP_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox objTxtBox;

                objTxtBox = sender as TextBox;
                if (objTxtBox == null)
                {
                    return;
                }

                // Auto-advance happens only once the box holds at least three characters, nothing
                // is selected and the caret is at the end; typing "19" stays, typing the "2" of
                // "192" moves on.
                if (0 < objTxtBox.SelectionLength
                    || 3 > objTxtBox.Text.Length
                    || objTxtBox.SelectionStart != objTxtBox.Text.Length)
                {
                    return;
                }

                // From the fourth box MoveNextIPTextBox returns false, so focus stays and the user
                // can keep editing.
                e.Handled = MoveNextIPTextBox(objTxtBox);
            }
            catch (Exception objException)
            {
                CMAException.ThrowException(objException);
            }
        }

        #endregion
    }
}
