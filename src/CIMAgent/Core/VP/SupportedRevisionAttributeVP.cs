namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP
{
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.Utility;

    /// <summary>
    /// VP世代での対応リビジョン属性クラス
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class SupportedRevisionAttributeVP : SupportedRevisionAttribute
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="revision">対応版数</param>
        /// <param name="isRevInfNecessary">ACCESSオブジェクトからリビジョン情報の取得可否</param>
        public SupportedRevisionAttributeVP(string revision, bool isRevInfNecessary) : base(revision, isRevInfNecessary) { }
    }
	
}
