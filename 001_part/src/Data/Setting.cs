namespace Data
{
    /// <summary>The options of the pause popup; saved with the GameData record.</summary>
    public class Setting
    {
        public bool isMusicOn = true;
        public bool isSoundOn = true;
        public bool isAutoZoomOn = true;
    }
}
