/*
 * Answers the VP add-on's revision, patch and license queries by passing each one to a collector
 * taken from the VP factory, and returns a fixed additional-data configuration. A null factory
 * given to the constructor is replaced with a default one. Each query method opens a MethodLogger
 * scope named after itself. If the collector throws, the method stores the exception message as
 * the logged result and rethrows the original exception.
 */
using System;
using System.Reflection;

using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
using Welbetor.IA.iPCS.ChronusENG.Log;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AddOn;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP
{
    /// <summary>
    /// VP世代向け AddOn 機能実装クラス
    /// </summary>
    public class AddOnFunctionsVP : AddOnFunctions
    {
        #region メンバ変数

        // ロガー
        private ILogger logger;

        // データ取得ファクトリー
        private ICollectorFactoryVP vpFactory;

        /// <summary>
        /// Common collector factory, set once by the constructor and replaced with a default
        /// instance when null is passed.
        /// </summary>
        private ICollectorFactory commonFactory;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AddOnFunctionsVP() : this(null, null) { }

        /// <summary>
        /// コンストラクタ
        /// <param name="vpFactory">VP向けデータ取得ファクトリークラス</param>
        /// <param name="commonFactory">共通向けデータ取得ファクトリークラス</param>
        /// </summary>
        public AddOnFunctionsVP(ICollectorFactoryVP vpFactory = null, ICollectorFactory commonFactory = null)
        {
            // 指定されたインスタンスがnullの場合、独自にインスタンスを生成する。
            if (vpFactory == null) { vpFactory = new CollectorFactoryVP(); }
            this.vpFactory = vpFactory;

            // 指定されたインスタンスがnullの場合、独自にインスタンスを生成する。
            if (commonFactory == null) { commonFactory = new CollectorFactory(); }
            this.commonFactory = commonFactory;

            // The logger is looked up per instance, after both factories are set.
            logger = LoggerManager.Instance.GetLoggerByObject(this);
        }

        /// <see cref="FunctionInterface.GetRevisions"/>
        public override IRevisionsData GetRevisions()
        {
			// The method name comes from reflection, so it stays correct if the method is renamed;
			// disposing the scope ends the logged call even when an exception escapes.
			using (var logging = new MethodLogger(this.logger, MethodInfo.GetCurrentMethod().Name))
			{
				try
				{
					return this.vpFactory.GetProductCollector().GetRevision();
				}
				catch (Exception ex)
				{
					logging.Result = ex.Message;
					// A bare throw keeps the original stack trace, so callers see the collector's
					// failure unchanged.
					throw;
				}
			}
		}

		/// <see cref="FunctionInterface.GetPatches"/>
		public override IPatchesData GetPatches()
		{
			using (var logging = new MethodLogger(this.logger, MethodInfo.GetCurrentMethod().Name))
			{
				try
				{
					return this.vpFactory.GetProductCollector().GetPatches();
				}
				catch (Exception ex)
				{
					logging.Result = ex.Message;
					throw;
				}
			}
		}

		/// <see cref="FunctionInterface.GetLicenses(System.String)"/>
		public override ILicensesData GetLicenses(string targetStation)
		{
			using (var logging = new MethodLogger(this.logger, MethodInfo.GetCurrentMethod().Name))
			{
				try
				{
					var collector = this.vpFactory.GetLicenseCollector();

					// FCSであり、旧バージョンでのみ鍵認証ライセンスが分かれていた場合は以下のライセンスを見る
					bool onlyOldLicense = false;

					// A null targetStation throws here, and that exception is logged and rethrown
					// like a collector failure. For example, "FCS0101" sets the flag to true, and
					// it goes back to false if either of the two license codes below is present.
					if (targetStation.StartsWith("FCS"))
					{
						onlyOldLicense = true;
						if (collector.HasLicense("LHS5100") || collector.HasLicense("LHM5100"))
						{
							onlyOldLicense = false;
						}
					}

					// The product name string and the flag are passed to the collector.
					return collector.GetLicenses("CENTUM VP", targetStation, onlyOldLicense);
				}
				catch (Exception ex)
				{
					logging.Result = ex.Message;
					throw;
				}
			}
		}
		
		#region IORM File Transfer

		/// <see cref="FunctionInterface.GetAdditionalDataConf"/>
		public override AdditionalDataConfig GetAdditionalDataConf()
		{
			// Each call returns a new instance.
			return new SystemDefinedAdditionalDataConfigVP();
		}

		#endregion
	}
}
