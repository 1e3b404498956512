using System;
using UnityEngine;

namespace Planetbase
{
    // GUI base icons
    [Serializable]
    public class UiIcons
    {
        public Texture2D Box;
        public Texture2D Scrollbar;
        public Texture2D ScrollbarBackground;
        public Texture2D Tooltip;

        public Texture2D BigBox;
        public Texture2D BigBoxInverted;
        public Texture2D Icon;
        public Texture2D IconBig;
        public Texture2D Button;
        public Texture2D ButtonHover;
        public Texture2D ButtonActive;
        public Texture2D ButtonHighlight;
        public Texture2D ButtonExtra;
        public Texture2D ButtonExtraHover;
        public Texture2D ButtonExtraActive;

        public Texture2D ButtonBig;
        public Texture2D ButtonBigHover;
        public Texture2D ButtonBigActive;
        public Texture2D ButtonBigHighlight;

        public Texture2D ButtonBigText;
        public Texture2D ButtonBigTextHover;
        public Texture2D ButtonBigTextActive;

        public Texture2D ButtonSwitch;
        public Texture2D ButtonSwitchHover;
        public Texture2D ButtonSwitchActive;

        /// <summary>
        /// Replaces each listed texture with a coloured copy. Icon, IconBig, the Active, Highlight
        /// and ButtonBig text variants and ButtonSwitchActive are left unchanged, so calling this
        /// twice colours the listed ones twice.
        /// </summary>
        public void load()
        {
            BigBox = Util.applyColor(BigBox);
            BigBoxInverted = Util.applyColor(BigBoxInverted);
            Box = Util.applyColor(Box);
            Scrollbar = Util.applyColor(Scrollbar);
            ScrollbarBackground = Util.applyColor(ScrollbarBackground);
            Tooltip = Util.applyColor(Tooltip);
            Button = Util.applyColor(Button);
            ButtonHover = Util.applyColor(ButtonHover);
            ButtonExtra = Util.applyColor(ButtonExtra);
            ButtonExtraHover = Util.applyColor(ButtonExtraHover);
            ButtonBig = Util.applyColor(ButtonBig);
            ButtonBigHover = Util.applyColor(ButtonBigHover);
            ButtonBigText = Util.applyColor(ButtonBigText);
            ButtonBigTextHover = Util.applyColor(ButtonBigTextHover);
            ButtonSwitch = Util.applyColor(ButtonSwitch);
            ButtonSwitchHover = Util.applyColor(ButtonSwitchHover);
        }
    };

    [Serializable]
    public class TitleTextures
    {
        public Texture2D GameTitle;
        public Texture2D BackgroundRight;
        public Texture2D BackgroundLoadRight;
        public Texture2D BackgroundSettingsRight;
        public Texture2D BackgroundTopLeft;
        public Texture2D BackgroundBottomLeft;
    }

    [Serializable]
    public class ParticlePrefabs
    {
        public GameObject Sandstorm;
        public GameObject Blizzard;

        public GameObject Sparks;
        public GameObject SparksSmall;
        public GameObject Gun;
        public GameObject Engine;
        public GameObject ColonyEngine;
        public GameObject ColonyEngineSmall;
        public GameObject MeteorFlame;
        public GameObject MeteorSmoke;

        public GameObject ShatterDome;
        public GameObject ShatterCorridor;
    }

    [Serializable]
    public class MaterialContainer
    {
        public Material Terrain;
        public Material Sprite;
        public Material PlainColor;
        public Material Laser;
        public Material LinkLines;
        public Material SelectionExtruded;
        public Material SelectionStencil;
        public Material SelectionCharacters;
        public Material Cable;
        public Material Path;
        public Material CorridorOpaque;
        public Material CorridorBase;      // Use for export
        public Material CorridorTranslucent;
        public Material Skydome;
        public Material GuiLines;
        public Material ComponentUnderConstruction;
        public Material Liquid;
    }

    [Serializable]
    public class ShipPrefabs
    {
        public GameObject Colony;

        public GameObject[] ColonistSmall;
        public GameObject[] ColonistLarge;

        public GameObject[] VisitorSmallCivillian;
        public GameObject[] VisitorSmallMilitary;
        public GameObject[] VisitorLargeCivillian;
        public GameObject[] VisitorLargeMilitary;

        public GameObject[] MerchantSmall;
        public GameObject[] MerchantLarge;
    }
}
