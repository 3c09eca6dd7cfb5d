using Assets.Config;
namespace Assets.Model
{
    /// <summary>
    /// Plain data holder with no validation of Price or image names.
    /// </summary>
    public class MachinePickerSettings
    {
        public int Price { get; set; }
        public string TypeImage { get; set; }
        public string SymbolsImage { get; set; }
        public string LockedImage { get; set; }
    }
}
