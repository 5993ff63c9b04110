using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The teams' looks. PreviewTeam is what the menu's team editor shows, MyTeam what the user's
/// team wears in a match and OppTeam the computer's team (set by TeamManager_2m). MyTeam follows
/// the preview, except that a colour the user does not own stays on the preview until bought.
/// </summary>
public class TeamConfig_2m : MonoBehaviour
{
    public static TeamConfig_2m instance;

    /// <summary>
    /// The menu's preview player, a PlayerInfo_2m with preview set.
    /// </summary>
    public PlayerInfo_2m previewPlayer;

    public Team PreviewTeam = new Team();
    public Team MyTeam = new Team();
    public Team OppTeam = new Team();

    /// <summary>
    /// The colour table: ID is the index, 0 is white and 1 black. A colour with a ProductID is
    /// sold in the store; the others are free. Hue in degrees, saturation 0 to 1 and lightness
    /// -1 to 1 colourize a white source (lightness -0.5 gives the full colour).
    /// </summary>
    public Colors[] colors =
    {
        new Colors(0, 0, 0, 1, ""),                 // white
        new Colors(1, 0, 0, -1, ""),                // black
        new Colors(2, 0, 1, -0.5f, ""),             // red
        new Colors(3, 28, 1, -0.5f, "color_orange"),
        new Colors(4, 55, 1, -0.45f, "color_yellow"),
        new Colors(5, 120, 1, -0.65f, "color_green"),
        new Colors(6, 175, 1, -0.6f, "color_teal"),
        new Colors(7, 215, 1, -0.5f, ""),           // blue
        new Colors(8, 225, 0.9f, -0.8f, "color_navy"),
        new Colors(9, 275, 0.9f, -0.6f, "color_purple"),
        new Colors(10, 350, 0.9f, -0.75f, "color_maroon"),
        new Colors(11, 0, 0, -0.5f, ""),            // grey
        new Colors(12, 45, 0.8f, -0.55f, "color_gold"),
    };

    /// <summary>
    /// Hex text colour of each colour, filled by MainMenu_2m.PopulateColors in step with the table.
    /// </summary>
    [HideInInspector] public List<string> textColors = new List<string>();

    [Serializable]
    public class Team
    {
        public string Name = "Home";
        public bool ShowName;
        /// <summary>
        /// Hex "RRGGBB" of the name and number texts.
        /// </summary>
        public string ColorName = "FFFFFF", ColorNumber = "FFFFFF";
        /// <summary>
        /// Indices into the colour table.
        /// </summary>
        public int ColorJersey = 2, ColorJerseyStripe1 = 0, ColorJerseyStripe2 = 1, ColorGloves = 0,
            ColorHelmet = 2, ColorHelmetStripe1 = 0, ColorPants = 0, ColorPantsStripe1 = 2, ColorPantsStripe2 = 1;
    }

    [Serializable]
    public class Colors
    {
        public int ID;
        public float Hue, Saturation, Lightness;
        public bool IsPurchased;
        public string ProductID;

        public Colors(int id, float hue, float saturation, float lightness, string productID)
        {
            ID = id;
            Hue = hue;
            Saturation = saturation;
            Lightness = lightness;
            ProductID = productID;
            IsPurchased = productID == "";
        }
    }

    void Awake()
    {
        instance = this;

        if (ES2.Exists("Team.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=MyTeam"))
        {
            MyTeam = JsonConvert.DeserializeObject<Team>(ES2.Load<string>("Team.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=MyTeam"));
        }
        if (ES2.Exists("Team.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Purchased"))
        {
            List<string> owned = JsonConvert.DeserializeObject<List<string>>(ES2.Load<string>("Team.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Purchased"));
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].IsPurchased |= owned.Contains(colors[i].ProductID);
            }
        }
        // The editor starts from the team the user wears.
        PreviewTeam = JsonConvert.DeserializeObject<Team>(JsonConvert.SerializeObject(MyTeam));
    }

    public bool IsColorPurchased(int index)
    {
        return colors[index].IsPurchased;
    }

    public float GetColorPrice(int index)
    {
        return colors[index].ProductID == "" ? 0 : Store.GetPrice(colors[index].ProductID);
    }

    /// <summary>
    /// Marks the colour sold as this product as owned and saves the owned products.
    /// </summary>
    public void ColorPurchased(string productID)
    {
        List<string> owned = new List<string>();
        for (int i = 0; i < colors.Length; i++)
        {
            if (colors[i].ProductID == productID)
            {
                colors[i].IsPurchased = true;
            }
            if (colors[i].IsPurchased && colors[i].ProductID != "")
            {
                owned.Add(colors[i].ProductID);
            }
        }
        ES2.Save(JsonConvert.SerializeObject(owned), "Team.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Purchased");
        UpdateMyTeam();
    }

    /// <summary>
    /// MyTeam takes the preview's name, its text colour and each colour the user owns, and is saved.
    /// </summary>
    public void UpdateMyTeam()
    {
        MyTeam.Name = PreviewTeam.Name;
        MyTeam.ShowName = PreviewTeam.ShowName;
        MyTeam.ColorName = PreviewTeam.ColorName;
        MyTeam.ColorNumber = PreviewTeam.ColorNumber;
        MyTeam.ColorJersey = Owned(PreviewTeam.ColorJersey, MyTeam.ColorJersey);
        MyTeam.ColorJerseyStripe1 = Owned(PreviewTeam.ColorJerseyStripe1, MyTeam.ColorJerseyStripe1);
        MyTeam.ColorJerseyStripe2 = Owned(PreviewTeam.ColorJerseyStripe2, MyTeam.ColorJerseyStripe2);
        MyTeam.ColorGloves = Owned(PreviewTeam.ColorGloves, MyTeam.ColorGloves);
        MyTeam.ColorHelmet = Owned(PreviewTeam.ColorHelmet, MyTeam.ColorHelmet);
        MyTeam.ColorHelmetStripe1 = Owned(PreviewTeam.ColorHelmetStripe1, MyTeam.ColorHelmetStripe1);
        MyTeam.ColorPants = Owned(PreviewTeam.ColorPants, MyTeam.ColorPants);
        MyTeam.ColorPantsStripe1 = Owned(PreviewTeam.ColorPantsStripe1, MyTeam.ColorPantsStripe1);
        MyTeam.ColorPantsStripe2 = Owned(PreviewTeam.ColorPantsStripe2, MyTeam.ColorPantsStripe2);
        ES2.Save(JsonConvert.SerializeObject(MyTeam), "Team.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=MyTeam");
    }

    private int Owned(int preview, int current)
    {
        return IsColorPurchased(preview) ? preview : current;
    }

    /// <summary>
    /// Brings MyTeam up to date and rebuilds the preview player's jersey from PreviewTeam.
    /// </summary>
    public void CreatePreview()
    {
        UpdateMyTeam();
        UtilityManager_2m.instance.GetComponent<UniformManager_2m>().AssignJersey(previewPlayer);
    }

    // Text is item 0 of the team editor: the name and number colour.
    public void Preview_Text(int i) { PreviewTeam.ColorName = textColors[i]; PreviewTeam.ColorNumber = textColors[i]; CreatePreview(); }
    public void Preview_Jersey(int i) { PreviewTeam.ColorJersey = i; CreatePreview(); }
    public void Preview_JerseyStripe1(int i) { PreviewTeam.ColorJerseyStripe1 = i; CreatePreview(); }
    public void Preview_JerseyStripe2(int i) { PreviewTeam.ColorJerseyStripe2 = i; CreatePreview(); }
    public void Preview_Gloves(int i) { PreviewTeam.ColorGloves = i; CreatePreview(); }
    public void Preview_Helmet(int i) { PreviewTeam.ColorHelmet = i; CreatePreview(); }
    public void Preview_HelmetStripe1(int i) { PreviewTeam.ColorHelmetStripe1 = i; CreatePreview(); }
    public void Preview_Pants(int i) { PreviewTeam.ColorPants = i; CreatePreview(); }
    public void Preview_PantsStripe1(int i) { PreviewTeam.ColorPantsStripe1 = i; CreatePreview(); }
    public void Preview_PantsStripe2(int i) { PreviewTeam.ColorPantsStripe2 = i; CreatePreview(); }

    // The colour of each part: the preview team when previewing, else MyTeam for offense and
    // OppTeam for defense.
    public Colors GetJeseryColor(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorJersey]; }
    public Colors GetJeseryStripe1Color(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorJerseyStripe1]; }
    public Colors GetJeseryStripe2Color(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorJerseyStripe2]; }
    public Colors GetGlovesColor(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorGloves]; }
    public Colors GetHelmetColor(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorHelmet]; }
    public Colors GetHelmetStripe1Color(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorHelmetStripe1]; }
    public Colors GetPantsColor(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorPants]; }
    public Colors GetPantsStripe1Color(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorPantsStripe1]; }
    public Colors GetPantsStripe2Color(bool offense, bool preview) { return colors[GetTeam(offense, preview).ColorPantsStripe2]; }

    private Team GetTeam(bool offense, bool preview)
    {
        return preview ? PreviewTeam : (offense ? MyTeam : OppTeam);
    }
}
