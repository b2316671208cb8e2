/*
 * Builds an XML project document from the shared CProjectData singleton and writes it either to a
 * file path or to a caller's MemoryStream. SaveProjectFile is the file-only entry point: it passes
 * a null stream to SaveProject. SaveProject checks the project data, chooses the version and the
 * create and update dates, and writes the root element. It then runs the connection-setting step
 * and the chart step in that order, stopping at the first non-OK code. Exceptions are passed to
 * CMAException.ThrowException instead of escaping directly.
 */
using System;
using System.IO;
using System.Xml.Linq;

using MAWorks.Data;
using MAWorks.Function.Common;

namespace MAWorks.Function.Model
{
    internal partial class CMA100
    {
        /// <summary>
        /// Saving to the same path as the original counts as Save, and saving to a different path
        /// counts as SaveAs. The stream from SaveProject is discarded, so the result is always a
        /// file at in_ProjectFileNew.
        /// </summary>
        public MAWErrorCode SaveProjectFile(string in_ProjectFileOrg, string in_ProjectFileNew)
        {
            MAWErrorCode ret_Code = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            try
            {
                // Leaving this null makes SaveProject take the file branch and change the dates
                // stored in the project data.
                MemoryStream project = null;

                // Save Project
                ret_Code = SaveProject(in_ProjectFileOrg, in_ProjectFileNew, ref project);
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            return (ret_Code);
        }

        /// <summary>
        /// Whether out_Project is null decides both the output target and the metadata source. Null
        /// means a file save, which stamps fresh dates and uses the application version. A non-null
        /// stream means an export, which reuses the stored dates and the version held by
        /// CFunctionManager, and it leaves the project data unchanged.
        /// </summary>
        public MAWErrorCode SaveProject(string in_ProjectFileOrg, string in_ProjectFileNew, ref MemoryStream out_Project)
        {
            MAWErrorCode ret_Code = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            try
            {
                // Every later step reads from this singleton, so a missing project is turned into
                // a PARAM_ERR exception before any XML is built.
                if (projectData == null)
                {
                    // Error
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                    return (ret_Code);
                }

                // Version Set
                string version = App.GetVersion(false);

                // Date Time
                DateTime createDate = DateTime.Now;
                DateTime updateDate = createDate;

                if (out_Project == null)
                {
                    // Save or SaveAs
                    if (in_ProjectFileOrg == in_ProjectFileNew)
                    {
                        // Save : Update Date Time
                        projectData.UpdateDateTime = updateDate;

                        // On a plain Save only the update time advances. The original creation
                        // time goes into the document, so a file first saved on day 1 and saved
                        // again on day 5 keeps CreateDate from day 1.
                        createDate = projectData.CreateDateTime;
                    }
                    else
                    {
                        // SaveAs
                        projectData.CreateDateTime = createDate;
                        // SaveAs treats the new file as a new project, so both stored timestamps
                        // are set to the same current moment.
                        projectData.UpdateDateTime = updateDate;
                    }
                }
                else
                {
                    // Export copies the dates already in the project data without touching them.
                    // Repeated exports therefore give identical date elements.
                    createDate = projectData.CreateDateTime;
                    updateDate = projectData.UpdateDateTime;

                    version = CFunctionManager.GetInstance().ProjectVersion;
                }

                // Create Project XML Data
                XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                                              new XElement("MAWorksProjectRoot",
                                                           new XAttribute(CCommonDef.ATTRIBUTE_VERSION, version),
                                                           new XAttribute(CCommonDef.PROJECT_MODEL, "MD_MA100")));

                // LINQ to XML writes a DateTime value in XML schema dateTime text form, not in the
                // local display format.
                XElement XCreateDt = new XElement("CreateDate", createDate);
                doc.Root.Add(XCreateDt);

                XCreateDt = new XElement("UpdateDate", updateDate);
                doc.Root.Add(XCreateDt);

                // Save Connect Setting Info
                ret_Code = SaveProjectFile_CnnSetting(doc);
                // A failed section returns its code at once, so later sections are skipped and
                // nothing is written to the file or stream.
                if (ret_Code != MAWErrorCode.OK)
                {
                    return (ret_Code);
                }

                // Save Chart Info
                ret_Code = SaveProjectFile_ChartDefing(doc);
                if (ret_Code != MAWErrorCode.OK)
                {
                    return (ret_Code);
                }

                // Save File
                if (out_Project == null)
                {
                    // Save Project file
                    doc.Save(in_ProjectFileNew);
                }
                else
                {
                    // Save for Export setting
                    doc.Save(out_Project);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the PARAM_ERR raised above, leaves through this
                // handler. In that case ret_Code is never returned with an error value.
                CMAException.ThrowException(ex);
            }

            return (ret_Code);
        }

        /// <summary>
        /// The caller must have already confirmed that ProjectData exists, because only
        /// CommunicationSetting is null-checked here. When it is null, the method returns OK and
        /// the document simply has no ConnectSetting element.
        /// </summary>
        private MAWErrorCode SaveProjectFile_CnnSetting(XDocument in_xRoot)
        {
            MAWErrorCode ret_Code = MAWErrorCode.OK;

            CProjectData projectData = CData.GetInstance().ProjectData;

            try
            {
                if ((in_xRoot == null)
                    || (projectData.CommunicationSetting == null))
                {
                    return (ret_Code);
                }

                // Connect Setting(root)
                XElement connectSetting = new XElement("ConnectSetting");
                in_xRoot.Root.Add(connectSetting);

                // MA side
                XElement connect = new XElement("Connect");
                connectSetting.Add(connect);

                // Each connection-history entry becomes one PreSetting element. With two history
                // entries, Connect holds two PreSetting children followed by a single IPReSetting.
                foreach (var pre in projectData.CommunicationSetting.ConnectSetting.ConnectHistory)
                {
                    XElement preset = new XElement("PreSetting");
                    connect.Add(preset);

                    XElement pcsideInfo = new XElement("PCSide");
                    preset.Add(pcsideInfo);

                    {
                        XElement ipAddr = new XElement("IPAddress", pre.PC_IPAddress);
                        pcsideInfo.Add(ipAddr);

                        XElement subnetMask = new XElement("SubnetMask", pre.PC_SubnetMask);
                        pcsideInfo.Add(subnetMask);

                        XElement defGw = new XElement("DefaultGateway", pre.PC_DefaultGateway);
                        pcsideInfo.Add(defGw);
                    }

                    XElement ma100sideInfo = new XElement("MASide");
                    preset.Add(ma100sideInfo);

                    {
                        XElement ipAddr = new XElement("IPAddress", pre.MA_IPAddress);
                        ma100sideInfo.Add(ipAddr);
                    }
                }

                // MA IP Info Re-set
                {
                    // The IP re-setting block is written once, after the loop, so it is always the
                    // last child of Connect even when the history is empty.
                    XElement ipAddrChgInfo = new XElement("IPReSetting");
                    connect.Add(ipAddrChgInfo);

                    XElement ipAddr = new XElement("IPAddress", projectData.CommunicationSetting.ConnectSetting.MAChg_IPAddress);
                    ipAddrChgInfo.Add(ipAddr);

                    XElement subnetMask = new XElement("SubnetMask", projectData.CommunicationSetting.ConnectSetting.MAChg_SubnetMask);
                    ipAddrChgInfo.Add(subnetMask);

                    XElement defGw = new XElement("DefaultGateway", projectData.CommunicationSetting.ConnectSetting.MAChg_DefaultGateway);
                    ipAddrChgInfo.Add(defGw);
                }

                // PLC Side
                XElement plcConnect = new XElement("PLCConnect");
                connectSetting.Add(plcConnect);

                // Each PLC connection becomes one ConnectionInfo element inside PLCConnect. An
                // empty collection leaves PLCConnect present but with no children.
                foreach (var con in projectData.CommunicationSetting.MA_PLC_ConnectSetting)
                {
                    XElement connInfo = new XElement("ConnectionInfo");
                    plcConnect.Add(connInfo);

                    {
                        XElement no = new XElement("No", con.No);
                        connInfo.Add(no);

                        XElement ownPortNo = new XElement("OwnPortNo", con.OwnPortNo);
                        connInfo.Add(ownPortNo);

                        // Enum fields are stored as their integer values, so anything reading the
                        // file must cast the numbers back to the same enum types.
                        XElement passiveMode = new XElement("PassiveMode", (int)con.PassiveMode);
                        connInfo.Add(passiveMode);

                        XElement dstIpAddr = new XElement("DstIPAddress", con.DstIPAddress);
                        connInfo.Add(dstIpAddr);

                        XElement dstPortNo = new XElement("DstPortNo", con.DstPortNo);
                        connInfo.Add(dstPortNo);

                        XElement cnnType = new XElement("ConnectionType", (int)con.ConnectionType);
                        connInfo.Add(cnnType);

                        XElement protocol = new XElement("ProtocolType", (int)con.ProtocolType);
                        connInfo.Add(protocol);

                        XElement code = new XElement("Code", (int)con.Code);
                        connInfo.Add(code);

                        XElement nodeAddr = new XElement("NodeAddress", con.NodeAddress);
                        connInfo.Add(nodeAddr);
                    }
                }
            }
            catch (Exception ex)
            {
                CMAException.ThrowException(ex);
            }

            // This method only builds XML in memory, so OK here means the section was added or
            // skipped, not that anything was saved.
            return (ret_Code);
        }
    }
}
