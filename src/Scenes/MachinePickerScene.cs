using UnityEngine;
using UnityEngine.UI;
using static Assets.Scenes.SceneKit;

namespace Assets.Scenes
{
    /// <summary>
    /// The machine picker: the machines browsed with the arrows, unlocked or opened, and the jackpot.
    /// </summary>
    public static class MachinePickerScene
    {
        public const string Name = "MachinePicker";

        public static void Build()
        {
            var picker = Add<MachinePicker>("MachinePicker");
            var root = picker.gameObject;
            picker.MachinePrefab = CreateMachinePrefab();
            picker.MachineParent = Create("Machines", root);
            picker.ArrowLeft = CreateButton("ArrowLeft", root, picker.onLeftArrowClicked);
            picker.ArrowLeft.interactable = false;
            picker.ArrowRight = CreateButton("ArrowRight", root, picker.onRightArrowClicked);
            picker.JackpotValue = CreateText("Jackpot", root);
            picker.UnlockedHeader = Blank("unlocked_header");
            picker.OopsHeader = Blank("oops_header");
            // the picker moves its popup above the machines it adds: the popup holds its overlay
            picker.Popup = CreateMessagePopup("Popup", root, null, false);
        }

        /// <summary>
        /// A machine as the picker shows it; kept under an inactive object, as a prefab is out of the scene.
        /// </summary>
        private static GameObject CreateMachinePrefab()
        {
            var prefabs = Create("Prefabs", null, false);
            var machine = Add<MachineProperties>("Machine", prefabs);
            var go = machine.gameObject;
            machine.TypeImage = Add<Image>("MachineType", go);
            machine.SymbolsImage = Add<Image>("MachineSymbols", go);
            machine.LockedImage = Add<Image>("MachineLocked", go);
            machine.PriceText = CreateText("Price", go);
            machine.UnlockButton = CreateButton("Unlock", go, null).gameObject;
            machine.UnlockButton.tag = "MachineImageUnlockButton";
            machine.MachineButton = CreateButton("Play", go, null).gameObject;
            machine.MachineButton.tag = "MachineImageButton";
            return go;
        }
    }
}
