/*
 * Carries a module, station and signal number and writes them onto the object that Clone(false)
 * returns for a given bind record, then returns that object.
 */
namespace MAWorks.Data
{
    public struct ContactSignalInfo
    {
        public string ModuleId;
        public int StationNo;
        public int SignalNo;

        /// <summary>
        /// Bind정보를 복제하고 Contact 신호를 Update
        /// </summary>
        /// <param name="in_bindInfo"></param>
        /// <returns></returns>
        public CBindInfo ToBindInfo(CBindInfo in_bindInfo)
        {
            CBindInfo retBind = null;
            retBind = in_bindInfo.Clone(false);
            // Only these three fields are overwritten; every other field keeps what the clone
            // holds.
            retBind.ModuleId = this.ModuleId;
            retBind.StationNo = this.StationNo;
            retBind.SignalNo = this.SignalNo;
            return retBind;
        }
    }
}
