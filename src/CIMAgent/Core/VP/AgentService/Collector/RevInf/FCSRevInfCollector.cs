/*
 * Turns an FCS station's revision CSV into FCSRevInf result XML. It writes one IORevInf element
 * for each module listed under Modules in the argument XML, and IOAdapter elements for each module
 * whose IOST status reads Ready. CreateXmlFromTargetFile first has DivideIOMData move every module
 * section into a dictionary keyed "train,node,unit,slot,type". It then checks that the remaining
 * text is an FCS, writes station, revision, date, option software, user task and template fields,
 * and calls WriteCPUElements and WriteIOModules. WriteIOModules rebuilds the same key format from
 * each module element in argumentXml, so both key builders must stay in step; a module with no
 * matching section is written as Unacquired. SIMM status codes pass through SIMResult2AgentResult,
 * and adapters mapped to Excluded are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// FCS用 EngServerRevInf収集実装クラス
    /// </summary>
    public class FCSRevInfCollector : VPRevInfCollector,IRevInfCollector
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="revision">渡されたXMLのバージョン情報</param>
        /// <param name="factory">BKHRevInfExecuterFactoryインスタンス</param>
        public FCSRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
        {
            // The factory is needed below for CreateBKHRevInfExecuter, so a null factory raises
            // ArgumentNullException.
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // 「RevInf実行ファイル」生成
            this.executer = factory.CreateBKHRevInfExecuter();

            // ファイルキー名の格納
            this.keyName = this.outputFile = "StnRevInf";
            // keyName and outputFile share one value, and the target file is CSV, which
            // CreateXmlFromTargetFile parses with CsvReader.
            this.targetExtension = ".csv";
        }
        #endregion

        #region シリアライズ変数
        /// <summary>
        /// RevInf収集結果要素名（ルート）
        /// </summary>
        public const string Element_Root = "FCSRevInf";

        /// <summary>
        /// RevInf収集結果要素名（ルート(IOM用)）
        /// </summary>
        public const string Element_RootIOM = "IORevInf";

        /// <summary>
        /// RevInf収集結果要素名（コンポーネントタイプ）
        /// </summary>
        public const string Element_OptionSoftwareType = "OptionSoftwareType";

        /// <summary>
        /// RevInf収集結果要素名（コンポーネント改訂）
        /// </summary>
        public const string Element_OptionSoftwareRevision = "OptionSoftwareRevision";

        /// <summary>
        /// RevInf収集結果要素名（ユーザタスクタイプ）
        /// </summary>
        public const string Element_UserTaskType = "UserTaskType";

        /// <summary>
        /// RevInf収集結果要素名（ユーザタスク改訂）
        /// </summary>
        public const string Element_UserTaskRevision = "UserTaskRevision";

        /// <summary>
        /// RevInf収集情報要素名（アプリケーションテンプレート）
        /// </summary>
        public const string Element_ApplicationTemplate = "ApplicationTemplate";

        /// <summary>
        /// RevInf収集結果要素名（IOモジュールタイプ）
        /// </summary>
        public const string Element_ModuleCategory = "ModuleCategory";

        /// <summary>
        /// RevInf収集結果要素名（IOモジュール機種）
        /// </summary>
        public const string Element_ModuleType = "ModuleType";

        /// <summary>
        /// RevInf収集結果要素名（IOモジュールリビジョン）
        /// </summary>
        public const string Element_ModuleAndFirmRevision = "ModuleAndFirmRevision";

        /// <summary>
        /// RevInf収集結果要素名（ファーム改訂）
        /// </summary>
        public const string Element_FirmRevision = "FirmRevision";

        /// <summary>
        /// RevInf収集結果要素名（シリアルNo）
        /// </summary>
        public const string Element_SerialNumber = "SerialNumber";

        /// <summary>
        /// RevInf収集結果要素名（ベースプレートタイプ）
        /// </summary>
        public const string Element_BasePlateType = "BasePlateType";

        /// <summary>
        /// RevInf収集結果要素名（ベースプレート型）
        /// </summary>
        public const string Element_BasePlateModel = "BasePlateModel";

        /// <summary>
        /// FIO/PIO/PFIO付属のIOアダプタ格納要素名
        /// </summary>
        public const string Element_IOAdapter = "IOAdapter";

        /// <summary>
        /// IOアダプタのターミナル番号格納要素名
        /// </summary>
        public const string Element_Terminal = "Terminal";

        /// <summary>
        /// IOアダプタのアダプタタイプ格納要素名
        /// </summary>
        public const string Element_AdaptorType = "AdaptorType";

        /// <summary>
        /// xmlの属性名（Type）
        /// </summary>
        public const string Attribute_Type = "Type";

        /// <summary>
        /// ステーション情報の取得情報文字列
        /// </summary>
        private const string Identifier_StationInfo = "STNF";

        /// <summary>
        /// リビジョン情報の取得情報文字列
        /// </summary>
        private const string Identifier_Revision = "FREV";

        /// <summary>
        /// 生成日時情報の取得情報文字列
        /// </summary>
        private const string Identifier_GenerationDate = "GEND";

        /// <summary>
        /// オプションソフト情報の取得情報文字列
        /// </summary>
        private const string Identifier_OptionSoftware = "OPSF";

        /// <summary>
        /// ユーザタスク情報の取得情報文字列
        /// </summary>
        private const string Identifier_UserTask = "USTK";

        /// <summary>
        /// アプリケーションテンプレート情報の取得情報文字列
        /// </summary>
        private const string Identifier_ApplicationTemplate = "APSK";

        /// <summary>
        /// IOモジュールタイプ情報の取得情報文字列
        /// </summary>
        private const string Identifier_ModuleCategory = "IOTP";

        /// <summary>
        /// ノード番号情報の取得情報文字列
        /// </summary>
        private const string Identifier_NodeNumber = "NDNM";

        /// <summary>
        /// ユニット番号情報の取得情報文字列
        /// </summary>
        private const string Identifier_UnitNumber = "UNNM";

        /// <summary>
        /// スロット番号情報の取得情報文字列
        /// </summary>
        private const string Identifier_SlotNumber = "SLNM";

        /// <summary>
        /// モジュールタイプ情報の取得情報文字列
        /// </summary>
        private const string Identifier_ModuleType = "MOTP";

        /// <summary>
        /// モジュールリビジョン情報の取得情報文字列
        /// </summary>
        private const string Identifier_ModuleRevision = "IOMM";

        /// <summary>
        /// シリアルNo情報の取得情報文字列
        /// </summary>
        private const string Identifier_SerialNumber = "SENO";

        /// <summary>
        /// ベースプレートタイプ情報の取得情報文字列
        /// </summary>
        private const string Identifier_BasePlateType = "BPTP";

        /// <summary>
        /// ベースプレート型情報の取得情報文字列
        /// </summary>
        private const string Identifier_BasePlateModel = "BPIF";

        /// <summary>
        /// Dump情報の取得情報文字列
        /// </summary>
        private const string Identifier_Dump = "IODM";

        /// <summary>
        /// CPUリビジョン情報の取得情報文字列
        /// </summary>
        private const string Identifier_CPURevision = "CPST";

        /// <summary>
        /// 製造情報の取得情報文字列
        /// </summary>
        private const string Identifier_ManufactureInfo = "MINF";

        /// <summary>
        /// CPU状態情報の取得情報文字列
        /// </summary>
        private const string Identifier_CPUStatus = "CPUS";

        /// <summary>
        /// NODE, IOST, NIST, NEST, UTST and RBST fill fcsKeys, so in DivideIOMData any of these
        /// keywords closes the module section being gathered.
        /// </summary>
        private const string Identifier_Node = "NODE";
        private const string Identifier_IOStatus = "IOST";
        private const string Identifier_NIOStatus = "NIST";
        private const string Identifier_NestStatus = "NEST";
        private const string Identifier_UnitStatus = "UTST";
        private const string Identifier_RB401Status = "RBST";

        /// <summary>
        /// IOモジュール状態
        /// </summary>
        private const string Identifier_ModuleStatus = "IOCS";

        /// <summary>
        /// チャンネル情報
        /// </summary>
        private const string Identifier_Channel = "CHER";

        /// <summary>
        /// SIMモジュール情報の取得情報文字列
        /// </summary>
        private const string Identifier_SIMInfo = "SIMM";

        /// <summary>
        /// FCS特有の「Unacquired」を表す値
        /// </summary>
        private const string Code_Unacquired = "0x8000";

        /// <summary>
        /// FCS特有の「Success」を表す値
        /// </summary>
        private const string Code_Success = "0x4000";

        /// <summary>
        /// FCS特有の「Undefine」を表す値
        /// </summary>
        private const string Code_Undefine = "0x2000";

        /// <summary>
        /// FCS特有の「Excluded」を表す値
        /// </summary>
        private const string Code_Excluded = "0x1000";

        /// <summary>
        /// FCS特有の「Error」を表す値
        /// </summary>
        private const string Code_Error = "0x0800";

        /// <summary>
        /// FCS固有のステータスコードからAgentResult列挙型に変換するためのマップ
        /// </summary>
        private IDictionary<string, AgentResult> SIMResult2AgentResult
            = new Dictionary<string, AgentResult>()
        {
            {Code_Unacquired, AgentResult.Unacquired},
            {Code_Success, AgentResult.Success},
            {Code_Undefine, AgentResult.Excluded},
            {Code_Excluded, AgentResult.Excluded},
            {Code_Error, AgentResult.Unacquired },
        };

        /// <summary>
        /// CSVを分割する際のキーのリスト
        /// </summary>
        private List<string> fcsKeys = new List<string>() {
            Identifier_Node,
            Identifier_IOStatus,
            Identifier_NIOStatus,
            Identifier_NestStatus,
            Identifier_UnitStatus,
            Identifier_RB401Status
        };
        #endregion

        #region オーバーライドしたメソッド
        /// <summary>
        /// CSVファイルからXMLを生成する
        /// </summary>
        /// <param name="content">「RevInf収集ファイル」ファイルの内容</param>
        /// <returns>「RevInf収集結果」XML文字列</returns>
        protected override string CreateXmlFromTargetFile(string content)
        {
            // IOMの情報を分割し、「FCSRevInf」部分と「IORevInf」部分を別々に記述する
            var ioms = new Dictionary<string, string>();
            // ioms receives each module's lines and the return value holds the rest; the station
            // fields below come from that remainder, while ioms is consumed later by
            // WriteIOModules.
            var removedContent = DivideIOMData(content, ioms);

            // This check runs on the full, undivided content, before any XML is written.
            CheckTotalResultByCPUS(content);

            using (var writer = new ResultWriter(Element_Root))
            {
                // Lines inside module sections are absent from this reader; only the NODE, IOST
                // and NIST lines that open them remain.
                var reader = new CsvReader(removedContent);

                // IsFCS needs both STNF and CPUS records, while GSGWRevInfCollector accepts STNF
                // without CPUS, so each collector rejects the other's content with
                // StationTypeMismatchVP.
                if (!this.IsFCS(reader))
                {
                    throw new CIMAgentException(
                            AgentResult.ExecutionError,
                            ErrorCodeDetailCIMAgent.StationTypeMismatchVP,
                            "Target station is not FCS.");
                }

                // StationInfo
                var domain = reader.GetValue(Identifier_StationInfo, 1, 4);
                // domain and station are kept in variables because WriteIOModules repeats them in
                // every IORevInf element.
                var station = reader.GetValue(Identifier_StationInfo, 1, 5);

                // The STNF lookups step the last argument from 2 to 7 for name, type, domain,
                // station, comment and alias.
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, domain);
                writer.WriteElementString(Element_StationNumber, station);
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 7));

                writer.WriteElementString(Element_Revision, reader.GetValue(Identifier_Revision, 1, 2));

                writer.WriteElementString(Element_GenerationTimestamp,
                    reader.GetDateTime(Identifier_GenerationDate, 1, 2, 3));

                // Option software and user task each read the type at position 2 and the revision
                // at position 3 of their record.
                writer.WriteElementString(Element_OptionSoftwareType,
                    reader.GetValue(Identifier_OptionSoftware, 1, 2));
                writer.WriteElementString(Element_OptionSoftwareRevision,
                    reader.GetValue(Identifier_OptionSoftware, 1, 3));

                writer.WriteElementString(Element_UserTaskType, reader.GetValue(Identifier_UserTask, 1, 2));
                writer.WriteElementString(Element_UserTaskRevision, reader.GetValue(Identifier_UserTask, 1, 3));

                writer.WriteElementString(Element_ApplicationTemplate, reader.GetValue(Identifier_ApplicationTemplate, 1, 2));

                // CPU情報の作成
                this.WriteCPUElements(writer, reader);

                // IOモジュール情報の作成
                this.WriteIOModules(ioms, writer, domain, station);

                // Close runs inside the using block, so the finished XML string is produced before
                // the writer is disposed.
                return writer.Close();
            }
        }

        /// <summary>
        /// IOモジュールの情報をWriteする
        /// </summary>
        /// <param name="ioms">IOM情報のディクショナリ</param>
        /// <param name="writer">xml作成用のWriter</param>
        private void WriteIOModules(
            Dictionary<string, string> ioms,
            ResultWriter writer,
            string domain,
            string station)
        {
            // argumentXml is inherited state; its module list, not the CSV, decides which IORevInf
            // elements are written and in what order.
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(this.argumentXml);

            //arguments.xmlのModules配下のNIU,IOM,IOM2をすべて取得
            //IOモジュールのRevInf出力文字列と、どういう順で取得したかが同じであることはないので、
            //arguments.xmlの情報を元にIOMの出力文字列をDictionaryから取得する。
            //Dictionaryのキーは文字列の抽出元のCSVに出現するIOMに紐づくキーの命名規則と同じものにする
            foreach (XmlNode module in xmlDocument.SelectNodes("//Modules/*"))
            {

                //arguments.xmlのIOMからキー文字列を組み立てる
                //キーは"Train,Node,Unit,Slot,Type"で構成され、ユニット非冗長化はUnit=1となる
                var train = GetXmlValue<string>(module, "@Train", "0");
                // Missing Train and NodeNumber default to "0", the same starting values
                // DivideIOMData uses before any NODE line is seen.
                var node = GetXmlValue<string>(module, "@NodeNumber", "0");
                var unitStr = GetXmlValue<string>(module, "@UnitNumber", "NonUnit");
                // unitStr keeps the NonUnit sentinel so the UnitNumber element can be skipped
                // below; unit holds the "1" used in the key and in the IOAdapter elements.
                var unit = unitStr == "NonUnit" ? "1" : unitStr;

                string slot;
                // For an NIU the slot is its Position and the unit is forced to "0", so a matching
                // NIST line must carry unit "0" and a slot whose first character equals Position.
                if (module.Name == "NIU")
                {
                    slot = GetXmlValue<string>(module, "@Position", "L");
                    unit = "0";
                }
                else
                {
                    slot = GetXmlValue<string>(module, "@SlotNumber", "0");
                    
                }
                // DivideIOMData types NIST sections as NIU and IOST sections as IOM for train "1"
                // or IOM2 otherwise, so an element matches only when its name agrees with that
                // rule.
                var type = module.Name;

                //キー文字列作成
                var keyStr = string.Format("{0},{1},{2},{3},{4}", train, node, unit, slot, type);

                //キーに対応するRevInf出力結果を取得（なければ空文字）
                string valStr;
                // Example: an IOM element with Train 1, NodeNumber 3, no UnitNumber and SlotNumber
                // 5 gives "1,3,1,5,IOM"; if no section has that key, valStr is empty, the reader
                // finds no IODM and the module becomes Unacquired.
                if (!ioms.TryGetValue(keyStr, out valStr))
                {
                    valStr = "";
                }

                var iom = new CsvReader(valStr);
                
                using (writer.WriteStartElement(Element_RootIOM))
                {
                    //属性をarguments.xmlのモジュールのTypeで設定する
                    writer.WriteAttributeString(Attribute_Type, type);
                    //Dump情報の有無でステータスを判定する
                    var iomStatus = iom.IsExist(Identifier_Dump) ? AgentResult.Success : AgentResult.Unacquired;

                    writer.WriteAttributeString(Attribute_Status, iomStatus);
                    // An Unacquired module gets an error code and two warnings: the key parts,
                    // then the whole raw section, which is empty when no section matched.
                    if (iomStatus == AgentResult.Unacquired)
                    {
                        writer.WriteAttributeString(Attribute_ErrorCode, ErrorCodeDetailCIMAgent.FCSIoModuleFailed);
                        #region リトライ情報の出力
                        logger.Warn("IOM failed. [Train:{0}, Node:{1}, Unit:{2}, Slot:{3}, Type:{4}]", train, node, unit, slot, type);

                        //取得元のRevInf出力文字列はとりあえず全部出しておく
                        logger.Warn("RevInf output:" + Environment.NewLine + valStr);
                        #endregion
                    }

                    // Node, unit and slot prefer the section's values and fall back through ?? to
                    // the argument XML values when GetValue yields null; category, revisions,
                    // serial number and base plate fields have no fallback.
                    writer.WriteElementString(Element_ModuleCategory, iom.GetValue(Identifier_ModuleCategory, 1, 2));
                    writer.WriteElementString(Element_Train, train);
                    writer.WriteElementString(Element_DomainNumber, domain.ToString());
                    writer.WriteElementString(Element_StationNumber, station.ToString());
                    writer.WriteElementString(Element_NodeNumber, iom.GetValue(Identifier_NodeNumber, 1, 2) ?? node);
                    // UnitNumber is written only when the argument XML named a unit; the key still
                    // used "1" otherwise.
                    if (unitStr != "NonUnit")
                    {
                        writer.WriteElementString(Element_UnitNumber, iom.GetValue(Identifier_UnitNumber, 1, 2) ?? unit);
                    }
                    writer.WriteElementString(Element_SlotNumber, iom.GetValue(Identifier_SlotNumber, 1, 2) ?? slot);

                    //Argumentsにモジュールタイプがあればそれを優先し、なければRevInfの値を使用する
                    var moduleTypeArgument = GetXmlValue<string>(module, "@ModuleType", "");
                    writer.WriteElementString(Element_ModuleType,
                      string.IsNullOrEmpty(moduleTypeArgument) ? iom.GetValue(Identifier_ModuleType, 1, 2) : moduleTypeArgument);

                    // The IOMM record gives the combined module and firm revision at position 2
                    // and the firm revision alone at position 3.
                    writer.WriteElementString(Element_ModuleAndFirmRevision, iom.GetValue(Identifier_ModuleRevision, 1, 2));

                    writer.WriteElementString(Element_FirmRevision, iom.GetValue(Identifier_ModuleRevision, 1, 3));

                    writer.WriteElementString(Element_SerialNumber, iom.GetValue(Identifier_SerialNumber, 1, 2));
                    writer.WriteElementString(Element_BasePlateType, iom.GetValue(Identifier_BasePlateType, 1, 2));
                    writer.WriteElementString(Element_BasePlateModel, iom.GetValue(Identifier_BasePlateModel, 1, 2));

                    // The IODM dump is written as Base64 whatever the module status.
                    var dump = iom.GetDump(Identifier_Dump);
                    writer.WriteElementString(Element_Dump, Convert.ToBase64String(dump));
                }

                // This check sits after the IORevInf using block, so IOAdapter elements are
                // written after the module element rather than inside it; without IOST Ready a
                // module gets none.
                if (iom.GetValue(Identifier_IOStatus, 5) == "Ready") {
                    //IOの取得に成功していた場合、モジュールごとに含まれるIOアダプタの情報を出力する
                    //IOアダプタの情報はアーギュメントXMLには含まれないため、RevInf文字列から直接抜き出す

                    //Terminal(キー),AdaptorType
                    var ioAdapterInfo = iom.GetValues(Identifier_Channel, 2, 4).ToDictionary(p => p[0], p => p);
                    //Terminal(キー),ステータス値（0x8000/0x4000/0x2000/0x1000/0x0800）,シリアルNo(SIM),Rev(SIM)
                    var ioSimInfo = iom.GetValues(Identifier_SIMInfo, 2, 3, 4, 5).ToDictionary(p => p[0], p => p);

                    // adIndex restarts at 0 for every module and rises only for adapters actually
                    // written, so ids stay consecutive: statuses 0x4000, 0x2000, 0x0800 give ids 0
                    // and 1, and the 0x2000 adapter is skipped.
                    int adIndex = 0;
                    // Both dictionaries are keyed by terminal through ToDictionary, which throws
                    // ArgumentException on a repeated terminal.
                    foreach (var kvp in ioSimInfo)
                    {
                        var statusBeforeConv = kvp.Value[1];
                        AgentResult status;
                        // Codes outside the map count as Unacquired; 0x2000 and 0x1000 map to
                        // Excluded, and 0x8000 and 0x0800 map to Unacquired.
                        if (!SIMResult2AgentResult.TryGetValue(statusBeforeConv, out status))
                        {
                            status = AgentResult.Unacquired;
                        }

                        //未定義の場合、結果からは排除。
                        if (status == AgentResult.Excluded)
                        {
                            continue;
                        }

                        using (writer.WriteStartElement(Element_IOAdapter))
                        {
                            writer.WriteAttributeString(Attribute_id, adIndex);
                            writer.WriteAttributeString(Attribute_Status, status);
                            if (status == AgentResult.Unacquired)
                            {
                                writer.WriteAttributeString(Attribute_ErrorCode, ErrorCodeDetailCIMAgent.FCSIoAdaptorFailed);
                                #region リトライ情報の出力
                                // The adapter type comes from the CHER dictionary, so every SIMM
                                // terminal needs a CHER row with the same terminal, or the indexer
                                // throws KeyNotFoundException.
                                logger.Warn("IO Adapter failed. [Train:{0}, Node:{1}, Unit:{2}, Terminal:{3}, Type:{4}]",
                                    train, node, unit, kvp.Key, ioAdapterInfo[kvp.Key][1]);
                                #endregion
                            }

                            // Node and unit here are the argument XML values used in the key, not
                            // the CSV values written on the module element, and unit is written
                            // even when the module omitted it.
                            writer.WriteElementString(Element_Train, train);
                            writer.WriteElementString(Element_NodeNumber, node);
                            writer.WriteElementString(Element_UnitNumber, unit);

                            writer.WriteElementString(Element_Terminal, kvp.Key);
                            writer.WriteElementString(Element_AdaptorType, ioAdapterInfo[kvp.Key][1]);

                            // Serial number and revision are written only on Success; an
                            // Unacquired adapter carries just its identity fields and adapter
                            // type.
                            if (status == AgentResult.Success)
                            {
                                writer.WriteElementString(Element_SerialNumber, kvp.Value[2]);
                                writer.WriteElementString(Element_ModuleAndFirmRevision, kvp.Value[3]);
                            }

                            adIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CPUの情報を出力
        /// </summary>
        /// <param name="writer">XMLWriter</param>
        /// <param name="reader">CSVReader</param>
        private void WriteCPUElements(ResultWriter writer, CsvReader reader)
        {
            // Each CPST row becomes a list of positions 1 to 11, so cpu[1] is the side that
            // GetCPULine matches on and cpu[2] to cpu[10] are the fields WriteCPUElementsCommon
            // writes.
            var cpus = reader.GetValues(Identifier_CPURevision, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11);

            var index = 0;
            // status starts as Unspecified, but GetCPULine always overwrites it through its out
            // parameter before it is used.
            var status = AgentResult.Unspecified;

            // side-L
            var cpuStatusResult = reader.GetValue(Identifier_CPUStatus, 1, 2);
            // A non-empty CPUS position 2 means side L is reported and position 3 means side R;
            // the values themselves are only tested for emptiness.
            if (!string.IsNullOrEmpty(cpuStatusResult))
            {
                var cpu = this.GetCPULine(cpus, "L", index, out status);
                WriteCPUElementsCommon(writer, reader, index, cpu, status);
                // index rises only after L is written, so R gets id 1 when both sides report and
                // id 0 when only R does.
                index++;
            }

            // side-R
            cpuStatusResult = reader.GetValue(Identifier_CPUStatus, 1, 3);
            if (!string.IsNullOrEmpty(cpuStatusResult))
            {
                var cpu = this.GetCPULine(cpus, "R", index, out status);
                WriteCPUElementsCommon(writer, reader, index, cpu, status);
            }

            // FCSが見つかったのに、CPUS情報が取れてないのは異常
            if (string.IsNullOrEmpty(reader.GetValue(Identifier_CPUStatus, 1, 2))
                && string.IsNullOrEmpty(reader.GetValue(Identifier_CPUStatus, 1, 3)))
            {
                // With both CPUS positions empty no CPU element was written; the full content is
                // logged and a RevInfOutputFileErrorVP exception aborts the whole result.
                LoggerManager.Instance.GetLogger("FCSRevInfCollector").Error("Invalid CPU Status :" + Environment.NewLine + reader.Content);
                throw new CIMAgentException(AgentResult.ExecutionError,
                    ErrorCodeDetailCIMAgent.RevInfOutputFileErrorVP,
                        "Not supported value of RevInf.csv. Both CPU Status is empty.");
            }

        }

        /// <summary>
        /// Writes one CPU element with id and status; an Unacquired CPU gets an error code, two
        /// warnings and only its Position.
        /// </summary>
        private void WriteCPUElementsCommon(ResultWriter writer, CsvReader reader, 
            int index, List<string> cpu, AgentResult status)
        {
            using (writer.WriteStartElement(Element_CPU))
            {
                writer.WriteAttributeString(Attribute_id, index);
                writer.WriteAttributeString(Attribute_Status, status);
                if (status == AgentResult.Unacquired)
                {
                    writer.WriteAttributeString(Attribute_ErrorCode, ErrorCodeDetailCIMAgent.FCSProcessorModuleFailed);
                    #region リトライ情報の出力
                    logger.Warn("Processor Module failed. [Position:{0}]", cpu[1]);

                    //取得元のRevInf出力文字列はとりあえず全部出しておく
                    logger.Warn("RevInf output:" + Environment.NewLine + reader.Content);
                    #endregion
                }


                writer.WriteElementString(Element_Position, cpu[1]);
                // This early return keeps cpu[2] to cpu[10] from being read on GetCPULine's
                // two-item placeholder list.
                if (status == AgentResult.Unacquired)
                {
                    return;
                }

                writer.WriteElementString(Element_Type, cpu[2]);
                writer.WriteElementString(Element_Style, cpu[3]);

                // Rev
                writer.WriteElementString(Element_HardwareRevision, cpu[4]);
                // Firm,Software,Configuration
                writer.WriteElementString(Element_OtherRevision, cpu[5] + "," + cpu[6] + "," + cpu[7]);

                writer.WriteElementString(Element_SerialNumber, cpu[8]);
                // Empty MAC fields are passed on as null rather than as empty strings.
                writer.WriteElementString(Element_MACAddress1, string.IsNullOrEmpty(cpu[9]) ? null : cpu[9]);
                writer.WriteElementString(Element_MACAddress2, string.IsNullOrEmpty(cpu[10]) ? null : cpu[10]);

                // The MINF dump is looked up by the CPU's side value and written as Base64.
                var dump = reader.GetDump(Identifier_ManufactureInfo, cpu[1]);
                writer.WriteElementString(Element_Dump, Convert.ToBase64String(dump));
            }
        }

      

        /// <summary>
        /// RevInfからCPU状態を取得する為の関数
        /// </summary>
        /// <param name="cpus">CPU情報のリスト</param>
        /// <param name="side">CPUのSide</param>
        /// <param name="index">CPUの個数</param>
        /// <param name="status">AgentResultに変換された収集結果</param>
        /// <returns>収集結果のCPU情報のリスト</returns>
        private List<string> GetCPULine(List<List<string>> cpus, string side, int index, out AgentResult status)
        {
            // index is a by-value copy, so this increment leaves the caller's counter unchanged
            // and only makes the placeholder's first item 1-based, e.g. index 0 gives "1".
            index++;

            status = AgentResult.Success;
            // Takes the first CPST row whose second item equals the side; if there is none the
            // result is Unacquired with a placeholder holding only the 1-based index and the side.
            var cpu = cpus.FirstOrDefault(cpu2 => cpu2[1] == side);
            if (cpu == null)
            {
                status = AgentResult.Unacquired;
                cpu = new List<string>() { index.ToString(), side };
            }

            return cpu;
        }



        /// <summary>
        /// コレクターにて入力した文字列をIOM毎に分割する
        /// IONIUはRevInf上もIOMの記述があるが、IORevInfにはタグとして記述するが、
        /// 属性のTypeでIONIUを区別するようにしているので、ここでTypeのKeyはIOMにならない。
        /// </summary>
        /// <param name="content">全RevInfコレクターのCSV結果文字列</param>
        /// <param name="ioms">IOM1つ分の構成文字列</param>
        /// <returns>分割後のFCSRevInfに該当する部分のRevInf文字列</returns>
        private string DivideIOMData(string content, Dictionary<string, string> ioms)
        {
            // sb collects every line outside a module section and becomes the return value.
            var sb = new StringBuilder();

            // These values persist across lines: a NODE line sets train and node for all following
            // sections, and unit and slot keep their last values if a later line lacks those
            // fields.
            string train = "0";
            string node = "0";

            string unit = "0";
            string slot = "0";

            //Dictionaryのキーリストアップ用
            string ioKey = string.Empty;

            //一時格納用文字列
            var iomContent = new StringBuilder();

            // Blank lines are dropped because both CR and LF split the text and empty entries are
            // removed.
            foreach (var line in content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                //ioKeyが格納されている場合
                if (!string.IsNullOrEmpty(ioKey))
                {
                    // While a section is open, the keyword is the text before the first comma,
                    // uppercased, so a lowercase header also closes the section.
                    var lineKeyword = line.Substring(0, line.IndexOf(',')).ToUpper();

                    //次のノード/IO情報の開始行が来た場合、格納中のIO情報を登録する
                    if (fcsKeys.Contains(lineKeyword))
                    {
                        // Dictionary.Add throws ArgumentException when two sections produce the
                        // same key; after closing, the header line falls through and is handled
                        // like any line outside a section.
                        ioms.Add(ioKey, iomContent.ToString());
                        ioKey = string.Empty;
                        iomContent = new StringBuilder();
                    }
                    else
                    {
                        //ioKeyに格納されている際は、対応中のIO情報が終わるまで、sb2にアペンド
                        iomContent.AppendLine(line);
                        continue;
                    }
                }

                //IO情報以外の行はsbにアペンドする
                sb.AppendLine(line);

                //ノード情報の保存
                if (line.StartsWith("NODE,"))
                {
                    // The NODE line goes to sb and to the current iomContent, so only the first
                    // section after it includes that line; sections closed and restarted later
                    // start without it.
                    GetData(line, ref train, ref node);
                    iomContent.AppendLine(line);
                }
                else if (line.StartsWith("IOST,"))
                {
                    GetData(line, ref unit, ref slot);
                    // Example: after "NODE,x,1,3" and "IOST,x,1,5", train is 1, node 3, unit 1 and
                    // slot 5, so the key becomes "1,3,1,5,IOM".
                    ioKey = CreateIOMKeyStr(train, node, unit, slot);
                    iomContent.AppendLine(line);
                }
                else if (line.StartsWith("NIST,"))
                {
                    GetData(line, ref unit, ref slot);
                    // NIST sections are keyed with type NIU, and CreateIOMKeyStr keeps only the
                    // first character of the slot field.
                    ioKey = CreateIOMKeyStr(train, node, unit, slot, "NIU");
                    iomContent.AppendLine(line);
                }
            }


            // The last section has no following header to close it, so it is registered after the
            // loop.
            if (!string.IsNullOrEmpty(ioKey))
            {
                //全部回った後にも登録が済んでいない場合登録する
                ioms.Add(ioKey, iomContent.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// 値情報取得用
        /// </summary>
        /// <param name="line">RevInf文字列</param>
        /// <param name="second">3番目のフィールドの値</param>
        /// <param name="third">4番目のフィールドの値</param>
        private void GetData(string line, ref string second, ref string third)
        {
            // Fields at zero-based positions 2 and 3 are copied only if present; a shorter line
            // leaves the caller's earlier values in place, which is why the variables are passed
            // by ref.
            var fields = line.Split(',');
            if (fields.Length > 2)
            {
                second = fields[2];
            }

            if (fields.Length > 3)
            {
                third = fields[3];
            }
        }

        /// <summary>
        /// Builds the "train,node,unit,slot,type" key that WriteIOModules must reproduce from the
        /// argument XML; any type other than NIU is replaced by IOM or IOM2 according to train.
        /// </summary>
        private string CreateIOMKeyStr(string train, string node, string unit, string slot, string type = null)
        {
            const string format = "{0},{1},{2},{3},{4}";

            if (type == "NIU")
            {
                //NIU時はSlotの先頭1文字を使用する
                return string.Format(format, train, node, unit, slot.Substring(0, 1), type);
            }

            //Trainが1ならIOM、それ以外はIOM2
            type = (train == "1" ? "IOM":"IOM2");
            // Example: train "2", node "3", unit "1", slot "5" gives "2,3,1,5,IOM2".
            return string.Format(format, train, node, unit, slot, type);
        }




        #endregion

        #region メソッド(プライベートメソッド)
        /// <summary>
        /// 指定したRevInfが格納されているステーションタイプを判定する。
        /// </summary>
        /// <param name="reader">FCSのRevInfを読み込むCSVReader</param>
        /// <returns></returns>
        private bool IsFCS(CsvReader reader)
        {
            // Both STNF and CPUS must exist; the reader here holds only the content left after the
            // module sections were removed.
            if(reader.IsExist(Identifier_StationInfo) 
                && reader.IsExist(Identifier_CPUStatus))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
