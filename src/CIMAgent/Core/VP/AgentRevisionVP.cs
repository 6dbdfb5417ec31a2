/*
 * Holds the add-on name and revision as compile-time constants.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP
{
    /// <summary>
    /// 開発リビジョン管理クラス
    /// </summary>
    public class AgentRevisionVP
    {
        public const string Name = "VP";

        public const string Revision = "R1.03.00";
    }
}
