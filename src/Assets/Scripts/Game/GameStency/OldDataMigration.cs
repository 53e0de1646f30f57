namespace Assets.Scripts.Game.GameStency
{
    public static class OldDataMigration
    {
        // There is no older save format in this build, so there is never anything to migrate.
        public static bool CheckMigration()
        {
            return false;
        }
    }
}
