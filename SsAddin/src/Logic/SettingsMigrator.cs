/*
 * Decides whether the stored local settings are older than the product's settings version. If they
 * are, it migrates them and records the new version. Only the static CheckMigrate creates an
 * instance, through the private constructor. It then calls the check, the migration and the
 * version write in that order.
 */
using RennoVel;

namespace SsAddin.Logic
{
    /// <summary>
    /// 設定ファイルの移行処理
    /// </summary>
    public partial class SettingsMigrator
    {
        BizLogic Logic;
        /// <summary>
        /// Created in the constructor; nothing in this class reads it.
        /// </summary>
        internal SettingsVersionChecker VersionChecker;

        #region 設定の移行処理
        /// <summary>
        /// 禁忌！他のコードから呼ばれてないかチェック
        /// </summary>
        private SettingsMigrator(BizLogic logic)
        {
            Logic = logic;
            VersionChecker = new SettingsVersionChecker(logic);
        }
        #endregion

        private bool checkNeedMigration()
        {
            bool result = false;
            try
            {
                // Example: a stored version of 2 with a product version of 3 needs migration,
                // while an equal or higher stored version does not. Any exception is written to
                // the local log when one exists and counts as no migration.
                int storedVersion = Logic.addinLocalSettings.Data.Option.SettingsVersion;
                int productVersion = AddinLogic.ProductInformation.SettingsVersion;
                if (storedVersion < productVersion)
                {
                    result = true;
                }
            }
            catch (System.Exception e)
            {
                AddinLogic.LocalLog?.WriteLine(e.Message);
            }
            return result;
        }


        private bool setCurrentVersion()
        {
            bool result = false;
            try
            {
                Logic.addinLocalSettings.Data.Option.SettingsVersion = AddinLogic.ProductInformation.SettingsVersion;
                // The version is set in memory and then written through WriteNoInvoke. The result
                // is whether that write succeeded.
                result = Logic.addinLocalSettings.WriteNoInvoke();
            }
            catch (System.Exception e)
            {
                AddinLogic.LocalLog?.WriteLine(e.Message);
            }
            return result;
        }

        public static bool CheckMigrate(BizLogic logic)
        {
            bool result = false;

            // 禁忌ここでnew
            SettingsMigrator migrator = new SettingsMigrator(logic);
            bool needMigrate = migrator.checkNeedMigration();
            // 移行が必要なとき
            if (needMigrate)
            {
                // 変換
                result = migrator.Migrate();
            }

            // The version is recorded only after a successful migration, so a failed one leaves
            // the stored version low and is tried again at the next check.
            if (needMigrate && result)
            {
                // バージョンを書き込み
                result = migrator.setCurrentVersion();
            }

            return true;
        }

        /// <summary>
        /// 移行処理
        /// </summary>
        private bool Migrate()
        {
            return true;
        }
    }
}
