/// <summary>
/// Supplies the fixed names under which AssetBundleLoader stores and finds bundles. Each private
/// subclass returns one constant name, and the static constructor creates one instance per name, so
/// callers pass BundleNames.Items and the like instead of raw strings. A name must equal the
/// BundleName value in the server's file list, or every lookup in that bundle logs an error and
/// returns null.
/// </summary>
public class BundleNames
{
    private class BundlePlayers : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "playersicon"; } }
    }

    private class BundleUsers : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "usericons"; } }
    }

    private class BundleContracts : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "contracts"; } }
    }

    private class BundleItems : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "items"; } }
    }

    private class BundleMaps : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "maps"; } }
    }

    private class BundleAudio : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "audio"; } }
    }

    private class BundleSkills : AssetBundleLoader.BundleName
    {
        public override string Name { get { return "skills"; } }
    }

    /// <summary>
    /// Setters are private, so these shared instances are assigned only by the static constructor
    /// below.
    /// </summary>
    public static AssetBundleLoader.BundleName Players { get; private set; }
    public static AssetBundleLoader.BundleName Users { get; private set; }
    public static AssetBundleLoader.BundleName Contracts { get; private set; }
    public static AssetBundleLoader.BundleName Items { get; private set; }
    public static AssetBundleLoader.BundleName Maps { get; private set; }
    public static AssetBundleLoader.BundleName Audio { get; private set; }
    public static AssetBundleLoader.BundleName Skills { get; private set; }

    static BundleNames()
    {
        Players = new BundlePlayers();
        Users = new BundleUsers();
        Contracts = new BundleContracts();
        Items = new BundleItems();
        Maps = new BundleMaps();

        Audio = new BundleAudio();
        Skills = new BundleSkills();
    }
}
