/*
 * Builds HISRevInf result XML from a HIS station's revision CSV. The constructor gets the executer
 * from the factory and sets the key, output file and extensions. SetArguments fixes the executer
 * arguments to "-T 0" with the Normally acquisition mode, and GetArguments returns that string.
 * CreateXmlFromTargetFile reads the project, station (STNH), OS, PC, OPKB, release, user, company
 * and ID module records into single elements and writes one Package element per PKGI row. It
 * derives from RevInfCollector rather than VPRevInfCollector and checks neither station type nor
 * GEND before parsing.
 */
using System;
using Welbetor.IA.iPCS.ChronusENG;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// HIS用 EngServerRevInf収集実装クラス
    /// </summary>
    public class HISRevInfCollector : RevInfCollector,IRevInfCollector
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="revision">渡されたXMLのバージョン情報</param>
        /// <param name="factory">BKHRevInfExecuterFactoryインスタンス</param>
        public HISRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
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
            // outputExtension is set here and again in SetArguments, so it stays .csv even if the
            // base SetArguments changes it.
            this.outputExtension = ".csv";
            this.targetExtension = ".csv";
        }
        #endregion

        #region シリアライズ変数
        /// <summary>
        /// RevInf収集結果要素名（ルート）
        /// </summary>
        public const string Element_Root = "HISRevInf";

        /// <summary>
        /// RevInf収集結果要素名（プロジェクト名）
        /// </summary>
        public const string Element_ProjectName = "ProjectName";

        /// <summary>
        /// RevInf収集結果要素名（OSバージョン）
        /// </summary>
        public const string Element_OSVersion = "OSVersion";

        /// <summary>
        /// RevInf収集結果要素名（機種）
        /// </summary>
        public const string Element_PCType = "PCType";

        /// <summary>
        /// RevInf収集結果要素名（製造番号）
        /// </summary>
        public const string Element_PCSerialNumber = "PCSerialNumber";

        /// <summary>
        /// RevInf収集結果要素名（OPKB改訂）
        /// </summary>
        public const string Element_OPKBRevision = "OPKBRevision";

        /// <summary>
        /// RevInf収集結果要素名（OPKBポート番号）
        /// </summary>
        public const string Element_OPKBPort = "OPKBPort";

        /// <summary>
        /// RevInf収集結果要素名（リリース番号）
        /// </summary>
        public const string Element_ReleaseNumber = "ReleaseNumber";

        /// <summary>
        /// RevInf収集結果要素名（ユーザ名）
        /// </summary>
        public const string Element_UserName = "UserName";

        /// <summary>
        /// RevInf収集結果要素名（会社名）
        /// </summary>
        public const string Element_CompanyName = "CompanyName";

        /// <summary>
        /// RevInf収集結果要素名（ドングルレベル）
        /// </summary>
        public const string Element_IDModuleNumber = "IDModuleNumber";

        /// <summary>
        /// RevInf収集結果要素名（パッケージ下位要素）
        /// </summary>
        public const string Element_Package = "Package";

        /// <summary>
        /// RevInf収集結果要素名（モデル）
        /// </summary>
        public const string Element_PackageModel = "Model";

        /// <summary>
        /// RevInf収集結果要素名（パッケージ名）
        /// </summary>
        public const string Element_PackageName = "Name";

        /// <summary>
        /// RevInf収集結果要素名（ドライババージョン）
        /// </summary>
        public const string Element_DriverVersion = "DriverVersion";

        /// <summary>
        /// プロジェクト情報の取得情報文字列
        /// </summary>
        private const string Identifier_ProjectName = "PJTN";

        /// <summary>
        /// ステーション情報の取得情報文字列
        /// </summary>
        private const string Identifier_StationInfo = "STNH";

        /// <summary>
        /// OS情報の取得情報文字列
        /// </summary>
        private const string Identifier_OSVersion = "NTOS";

        /// <summary>
        /// PCタイプ情報の取得情報文字列
        /// </summary>
        private const string Identifier_PCType = "PCTY";

        /// <summary>
        /// シリアルNo情報の取得情報文字列
        /// </summary>
        private const string Identifier_PCSerialNumber = "PCSN";

        /// <summary>
        /// OPKB情報の取得情報文字列
        /// </summary>
        private const string Identifier_OPKB = "OPKB";

        /// <summary>
        /// リリース番号情報の取得情報文字列
        /// </summary>
        private const string Identifier_ReleaseNumber = "RLNO";

        /// <summary>
        /// ユーザ名情報の取得情報文字列
        /// </summary>
        private const string Identifier_UserName = "USER";

        /// <summary>
        /// 会社名情報の取得情報文字列
        /// </summary>
        private const string Identifier_CompanyName = "COMP";

        /// <summary>
        /// ドングル・レベル情報の取得情報文字列
        /// </summary>
        private const string Identifier_IDModuleNumber = "IDNO";

        /// <summary>
        /// パッケージ情報の取得情報文字列
        /// </summary>
        private const string Identifier_Package = "PKGI";
        #endregion

        #region オーバーライドしたメソッド
        /// <summary>
        /// 実行ファイルの引数を返す
        /// </summary>
        /// <returns>引数</returns>
        protected override string GetArguments()
        {
            // Returns the arguments field, which SetArguments rebuilds after its base call.
            return this.arguments;
        }

        /// <summary>
        /// 実行ファイルの引数および、実行ファイルから出力されるファイルの拡張子を設定する。
        /// </summary>
        /// <param name="argumentXml">実行ファイルに渡されるArgument.xml</param>
        protected override void SetArguments(string argumentXml)
        {
            // The base call runs first, so the assignments after it replace whatever it set for
            // arguments and outputExtension.
            base.SetArguments(argumentXml);

            // Plain assignment discards earlier contents, so the arguments are built from scratch
            // each call.
            this.arguments = "-T 0";

            // Acquisition Modeを渡す
            var mode = AcquisitionMode.Normally;
            // mode is fixed to Normally, so the result is always "-T 0 -C " followed by
            // ConvertAcquisitionMode2RevInfArg's value for Normally.
            this.arguments += string.Format(" -C {0}", ConvertAcquisitionMode2RevInfArg(mode));

            this.outputExtension = ".csv";
        }

        /// <summary>
        /// CSVファイルからXMLを生成する
        /// </summary>
        /// <param name="csv">「RevInf収集ファイル」ファイルの内容</param>
        /// <returns>「RevInf収集結果」XML文字列</returns>
        protected override string CreateXmlFromTargetFile(string csv)
        {

            // Unlike the FCS and GSGW collectors, no station-type check or GEND check precedes
            // parsing.
            using (var writer = new ResultWriter(Element_Root))
            {
                var reader = new CsvReader(csv);

                writer.WriteElementString(Element_ProjectName, reader.GetValue(Identifier_ProjectName, 1, 2));

                // HIS station identity comes from the STNH record, stepping the last argument from
                // 2 to 7 for name, type, domain, station, comment and alias.
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, reader.GetValue(Identifier_StationInfo, 1, 4));
                writer.WriteElementString(Element_StationNumber, reader.GetValue(Identifier_StationInfo, 1, 5));
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 7));

                writer.WriteElementString(Element_OSVersion, reader.GetValue(Identifier_OSVersion, 1, 2));

                writer.WriteElementString(Element_PCType, reader.GetValue(Identifier_PCType, 1, 2));
                writer.WriteElementString(Element_PCSerialNumber, reader.GetValue(Identifier_PCSerialNumber, 1, 2));

                // The one OPKB record supplies three elements: revision at position 2, port at
                // position 3 and driver version at position 4.
                writer.WriteElementString(Element_OPKBRevision, reader.GetValue(Identifier_OPKB, 1, 2));
                writer.WriteElementString(Element_OPKBPort, reader.GetValue(Identifier_OPKB, 1, 3));

                writer.WriteElementString(Element_DriverVersion, reader.GetValue(Identifier_OPKB, 1, 4));

                writer.WriteElementString(Element_ReleaseNumber, reader.GetValue(Identifier_ReleaseNumber, 1, 2));
                writer.WriteElementString(Element_UserName, reader.GetValue(Identifier_UserName, 1, 2));
                writer.WriteElementString(Element_CompanyName, reader.GetValue(Identifier_CompanyName, 1, 2));
                // Release, user, company and ID module number each read position 2 of their own
                // record.
                writer.WriteElementString(Element_IDModuleNumber, reader.GetValue(Identifier_IDModuleNumber, 1, 2));
                    //パッケージ情報ごとにPackage要素を出力する
                    foreach (var package in reader.GetValues(Identifier_Package,1,2,3))
                    {
                        // Each PKGI row yields one Package element, with item 0 as the id
                        // attribute and items 1 and 2 as Model and Name; with no PKGI rows no
                        // Package element is written.
                        using (writer.WriteStartElement(Element_Package))
                        {
                            writer.WriteAttributeString(Attribute_id, package[0]);
                            writer.WriteElementString(Element_PackageModel, package[1]);
                            writer.WriteElementString(Element_PackageName, package[2]);
                        }
                    }

                // Close is called inside the using block, so the finished XML string is returned
                // before the writer is disposed.
                return writer.Close();
            }
        }
        #endregion
    }
}
