/*
 * Holds five hardware identifiers as one value that ToString turns into a pipe-separated string
 * and the string constructor turns back. The comparison allows some change: two IDs count as equal
 * when at least three of the five parts match.
 */
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;

namespace JalveBex
{
    public struct MachineID
    {
        public string BaseBoardID { get; }
        public string HddID { get; }
        public string ProcessorID { get; }
        public string SmbiosID { get; }
        public string MacAddress { get; }
        //-------
        public MachineID(string BBid, string HDDid, string PRid, string SMBIOSid, string MACaddress)
        {
            this.BaseBoardID = BBid;
            this.HddID = HDDid;
            this.ProcessorID = PRid;
            this.SmbiosID = SMBIOSid;
            this.MacAddress = MACaddress;
        }
        /// <summary>
        /// Reads the ToString format. With fewer than five parts, the index error is swallowed and
        /// the missing parts stay empty, so "A|B" gives A and B followed by three empty parts. A
        /// null argument leaves all five empty.
        /// </summary>
        public MachineID(string OtherMachineID)
        {
            this.BaseBoardID = "";
            this.HddID = "";
            this.ProcessorID = "";
            this.SmbiosID = "";
            this.MacAddress = "";
            try
            {
                string[] n = OtherMachineID.Split('|');
                this.BaseBoardID = n[0];
                this.HddID = n[1];
                this.ProcessorID = n[2];
                this.SmbiosID = n[3];
                this.MacAddress = n[4];
            }
            catch { }
        }
        /// <summary>
        /// Patikrina ar 5 kompiuterio ID sutampa bent su 3 kitu kompiuterio ID
        /// </summary>
        public bool IsEqual(MachineID MachineIDtoCompare)
        {
            // Counts the fields whose strings are equal by value. For example, the same board,
            // disk and processor with a new SMBIOS and MAC still gives 3, so the result is true.
            int i = 0;
            if (bool.Equals(this.BaseBoardID, MachineIDtoCompare.BaseBoardID)) { i++; }
            if (bool.Equals(this.HddID, MachineIDtoCompare.HddID)) { i++; }
            if (bool.Equals(this.ProcessorID, MachineIDtoCompare.ProcessorID)) { i++; }
            if (bool.Equals(this.SmbiosID, MachineIDtoCompare.SmbiosID)) { i++; }
            if (bool.Equals(this.MacAddress, MachineIDtoCompare.MacAddress)) { i++; }
            if (i >= 3) { return true; }
            return false;
        }
        public override string ToString() => BaseBoardID + "|" + HddID + "|" + ProcessorID + "|" + SmbiosID + "|" + MacAddress;
    }
}
