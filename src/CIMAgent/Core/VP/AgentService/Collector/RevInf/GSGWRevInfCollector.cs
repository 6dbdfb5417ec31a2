/*
 * Builds GSGWRevInf result XML for a station PC from its revision CSV. After CheckFailedByGEND
 * inspects the raw content, CreateXmlFromTargetFile rejects content that IsStationPC does not
 * accept. It then writes the station identity from STNF, the FREV revision and the GEND timestamp.
 * The constructor sets up the executer, key and target extension the same way as the FCS
 * collector.
 */
using System;
using Welbetor.IA.iPCS.ChronusENG;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// GSGW用 EngServerRevInf収集実装クラス
    /// </summary>
    public class GSGWRevInfCollector : VPRevInfCollector,IRevInfCollector
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="revision">渡されたXMLのバージョン情報</param>
        /// <param name="factory">BKHRevInfExecuterFactoryインスタンス</param>
        public GSGWRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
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
            this.targetExtension = ".csv";
        }
        #endregion

        #region シリアライズ変数
        /// <summary>
        /// RevInf収集結果要素名（ルート）
        /// </summary>
        public const string Element_Root = "GSGWRevInf";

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
        /// CPU状態情報の取得情報文字列
        /// </summary>
        private const string Identifier_CPUStatus = "CPUS";
        #endregion

        #region オーバーライドしたメソッド
        /// <summary>
        /// CSVファイルからXMLを生成する
        /// </summary>
        /// <param name="content">「RevInf収集ファイル」ファイルの内容</param>
        /// <returns>「RevInf収集結果」XML文字列</returns>
        protected override string CreateXmlFromTargetFile(string content)
        {
            // CheckFailedByGEND receives the raw content before the station type is checked or any
            // XML is written.
            this.CheckFailedByGEND(content);
            using (var writer = new ResultWriter(Element_Root))
            {
                var reader = new CsvReader(content);

                // Content with CPUS, as an FCS has, fails here with StationTypeMismatchVP.
                if (!this.IsStationPC(reader))
                {
                    throw new CIMAgentException(
                            AgentResult.ExecutionError,
                            ErrorCodeDetailCIMAgent.StationTypeMismatchVP,
                            "Target station is not Station PC.");
                }

                // StationInfo
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                // The STNF lookups step the last argument from 2 to 7 for name, type, domain,
                // station, comment and alias, the same layout the FCS collector reads.
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, reader.GetValue(Identifier_StationInfo, 1, 4));
                writer.WriteElementString(Element_StationNumber, reader.GetValue(Identifier_StationInfo, 1, 5));
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 7));

                writer.WriteElementString(Element_Revision, reader.GetValue(Identifier_Revision, 1, 2));

                writer.WriteElementString(Element_GenerationTimestamp,
                    reader.GetDateTime(Identifier_GenerationDate, 1, 2, 3));

                // Only station identity, revision and timestamp are written; there are no CPU or
                // module elements here.
                return writer.Close();
            }

        }
        #endregion

        #region メソッド(プライベートメソッド)
        /// <summary>
        /// 指定したRevInfが格納されているステーションタイプを判定する。
        /// </summary>
        /// <param name="reader">GSGWのRevInfを読み込むCSVReader</param>
        /// <returns></returns>
        private bool IsStationPC(CsvReader reader)
        {
            // True only when STNF is present and CPUS is absent, the opposite of the FCS check on
            // CPUS.
            if (reader.IsExist(Identifier_StationInfo) 
                && !reader.IsExist(Identifier_CPUStatus))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
