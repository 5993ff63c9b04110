/*
 * Builds a personalised kit texture and material for each player with an offscreen camera that
 * renders into cosmetic.renderTexture. CreateJersey captures a base plane with the white or black
 * skin, then tints that capture region by region with masked hue, saturation and lightness
 * adjustments. It then lays the team name, player name and numbers over the tinted plane and
 * captures again to produce a texture and a material. AssigningJersey hands that material to the
 * player and records the texture and material pair so they can be destroyed later. Builds must run
 * one at a time, because every run writes the same cosmetic output fields.
 */
using System;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using VacuumShaders.TextureAdjustments;
using System.Collections;

/// <summary>
/// Owns every jersey texture and material it creates and destroys them either all together or one
/// player at a time.
/// </summary>
public class UniformManager_2m : MonoBehaviour
{
    /// <summary>
    /// Supplies the Offensive_Player and Defensive_Player arrays that AssigningJerseys walks; each
    /// element's info is the PlayerInfo_2m being dressed.
    /// </summary>
    public GameManager_2m      gameManager;

    /// <summary>
    /// Groups the render rig (camera, light, planes, text, badge), the region masks, the scratch
    /// textures and the output slots that CreateJersey fills.
    /// </summary>
    [Serializable]
    public class Cosmetics
    {
        // Menu Jersey
        public Camera              cam;
        public Light               light;
        public Material            Player_White_Source, Player_Black_Source;
        public GameObject          JerseyBasePlane, WhiteSkin, BlackSkin;
        public MeshRenderer        JerseyAdjustedPlane;
        public TextMeshPro         Name, FrontNumber, BackNumber;
        public TextMeshPro[]       TeamName;
        public GameObject          badge1of11;
        // Local Sprites
        public Sprite              JerseyMask, JerseyStripe1Mask, JerseyStripe2Mask,
                                   GlovesMask,
                                   HelmetMask, HelmetStripe1Mask,
                                   PantsMask, PantsStripe1Mask, PantsStripe2Mask;
        // Local Textures
        public Texture2D           JerseyBase, JerseyAdjusted;
        /// <summary>
        /// Both captures read from this target, and their textures take its width and height, so
        /// its size sets the final jersey resolution.
        /// </summary>
        public RenderTexture       renderTexture;
        /// <summary>
        /// Output slot overwritten by every CreateJersey run; AssigningJersey copies the reference
        /// into textureInstances right after the run finishes.
        /// </summary>
        public Texture2D           JerseyTexture;
        // Personal Materials
        public Material            JerseyMaterial;
        // MESHES
        public Mesh                Player_White_Mesh,     Player_White_Mesh_LOD1,     Player_White_Mesh_LOD2,     Player_White_Mesh_LOD3; 
        public Mesh                Player_Black_Mesh,     Player_Black_Mesh_LOD1,     Player_Black_Mesh_LOD2,     Player_Black_Mesh_LOD3;
    }
    public Cosmetics           cosmetic = new Cosmetics();

    /// <summary>
    /// Kept parallel with materialInstances: entry i of each list comes from the same
    /// AssigningJersey run, and the two are added and removed together at the same index.
    /// </summary>
    private List<Texture2D>      textureInstances    = new List<Texture2D>();
    public  List<Material>       materialInstances   = new List<Material>();

    /// <summary>
    /// Destroys every recorded pair and starts with empty lists; the loop bound on textureInstances
    /// assumes both lists have the same length.
    /// </summary>
    private void ClearMemory()
    {
        for (int i = 0; i < textureInstances.Count; i++)
        {
            Destroy(textureInstances[i]);
            Destroy(materialInstances[i]);
        }
        textureInstances    = new List<Texture2D>();
        materialInstances   = new List<Material>();
    }

    /// <summary>
    /// Rebuilds one player's kit. IndexOf returns -1 when the player wears no material from this
    /// list, for example on a first assignment, and then nothing is destroyed. Example: with 3
    /// pairs recorded and the player wearing the material at index 1, that pair is destroyed and
    /// removed, leaving 2 pairs; the new pair is appended at the end once the coroutine finishes.
    /// </summary>
    public void AssignJersey(PlayerInfo_2m _player)
    {
        // Only the jersey this player wore is released; the other players keep theirs.
        int worn = materialInstances.IndexOf(_player.skinMesh.sharedMaterial);
        if (worn >= 0)
        {
            Destroy(textureInstances[worn]);
            Destroy(materialInstances[worn]);
            textureInstances.RemoveAt(worn);
            materialInstances.RemoveAt(worn);
        }
        StartCoroutine(AssigningJersey(_player));
    }

    /// <summary>
    /// Clears every recorded pair first, so afterwards the lists hold only the kits built by this
    /// pass.
    /// </summary>
    public void AssignJerseys()
    {
        ClearMemory();
        StartCoroutine(AssigningJerseys());
    }
        
	/// <summary>
	/// Yielding on each nested coroutine finishes one player before the next starts, so the shared
	/// rig and output fields serve a single player at a time. The flags are set only after both
	/// arrays have been fully processed.
	/// </summary>
	IEnumerator AssigningJerseys()
    {
        for ( int i = 0; i < gameManager.Offensive_Player.Length; i++ )
            yield return StartCoroutine(AssigningJersey(gameManager.Offensive_Player[i].info));

        for (int i = 0; i < gameManager.Defensive_Player.Length; i++)
            yield return StartCoroutine(AssigningJersey(gameManager.Defensive_Player[i].info));

        GameSettings_2m.hasLoadedJerseys      = true;
        GameSettings_2m.jerseysHaveChanged = false;
    }

    /// <summary>
    /// The camera and light are switched on only for the duration of one build and switched off
    /// again at the end.
    /// </summary>
    IEnumerator AssigningJersey( PlayerInfo_2m _player )
    {
        cosmetic.cam.enabled = true;
        cosmetic.light.enabled = true;
        // hide model if in preview
        if (_player.preview)
            _player.skinMesh.enabled = false;
        // Lets a frame pass after the rig is switched on and before rendering begins.
        yield return null;
        // Passes the player's side, preview state, name, number and skin tone to the builder,
        // which leaves its result in cosmetic.JerseyMaterial.
        yield return StartCoroutine(CreateJersey(_player.offense, _player.preview, _player.name, _player.jerseyNumber, _player.isWhite));
        // The material is read from the shared slot straight after the build, before any later run
        // can replace it.
        _player.AssignJersey(cosmetic.JerseyMaterial);
        yield return null;
        // unhide model if in preview
        if (_player.preview)
            _player.skinMesh.enabled = true;
        // Both references are recorded together so that the parallel-index rule holds for
        // ClearMemory and AssignJersey.
        textureInstances.Add(cosmetic.JerseyTexture);
        materialInstances.Add(cosmetic.JerseyMaterial);
        cosmetic.cam.enabled = false;
        cosmetic.light.enabled = false;
    }

    /// <summary>
    /// Works in three stages: capture the base, tint it, then overlay the text and capture the
    /// final texture. Each stage switches its rig objects on and then off again, so they do not
    /// appear in later captures.
    /// </summary>
    IEnumerator CreateJersey( bool offense, bool preview, string name, int number, bool isWhite )
    {       
        //
        // [RENDER 01]
        //
        Destroy(cosmetic.JerseyBase);
        // Only the skin matching isWhite is shown, so the base capture carries the right skin
        // tone.
        cosmetic.JerseyBasePlane.SetActive(true);
        cosmetic.WhiteSkin.SetActive(isWhite);
        cosmetic.BlackSkin.SetActive(!isWhite);
        // Waits until the camera has rendered this setup before reading it back.
        yield return Yielders.EndOfFrame;
        // ReadPixels copies from RenderTexture.active, so the target must be active before the
        // read.
        RenderTexture.active    = cosmetic.renderTexture;
        // RGB24 stores no alpha, and false means no mipmaps are generated.
        cosmetic.JerseyBase     = new Texture2D(cosmetic.renderTexture.width, cosmetic.renderTexture.height,  TextureFormat.RGB24, false);
        cosmetic.JerseyBase.ReadPixels(new Rect(0, 0, cosmetic.renderTexture.width, cosmetic.renderTexture.height), 0, 0);
        // Apply uploads the pixels read back into the texture so it can be used for rendering.
        cosmetic.JerseyBase.Apply();
        yield return null;
        RenderTexture.active = null;
        // The base rig is hidden so it does not show in the second capture.
        cosmetic.JerseyBasePlane.SetActive(false);
        cosmetic.WhiteSkin.SetActive(false);
        cosmetic.BlackSkin.SetActive(false);
        // [RESULT]: cosmetic.JerseyBase
        //
        // SHADERS
        // Jersey
        cosmetic.JerseyAdjustedPlane.gameObject.SetActive(true);
        yield return null;

        // Collects eight adjustments, one for each kit region. Each adjustment is limited to the
        // alpha channel of its mask sprite and takes a colour from TeamConfig_2m chosen by offense
        // and preview.
        List<AdjustmentBase> adjustments = new List<AdjustmentBase>();
        Adjust_HueSaturateLightness jersey;
        //
        // [RENDER 02]
        //
        // jersey
        jersey                                  = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.JerseyMask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        TeamConfig_2m.Colors            color;
        color                                   = TeamConfig_2m.instance.GetJeseryColor(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;
        adjustments.Add(jersey);
        // stripe_01
        jersey                                  = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.JerseyStripe1Mask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetJeseryStripe1Color(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;       
        adjustments.Add(jersey);
        // stripe_02
        jersey                                  =  new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.JerseyStripe2Mask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetJeseryStripe2Color(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;       
        adjustments.Add(jersey);
        //gloves
        jersey                                  = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.GlovesMask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetGlovesColor(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;
        adjustments.Add(jersey);
        // helmet
        jersey = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.HelmetMask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetHelmetColor(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;
        adjustments.Add(jersey);
        // helmet_stripe_01
        jersey                                  = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.HelmetStripe1Mask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetHelmetStripe1Color(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;       
        adjustments.Add(jersey);
        //pants
        jersey = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.PantsMask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetPantsColor(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;
        adjustments.Add(jersey);
        // pants_stripe_01
        jersey                                  = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.PantsStripe1Mask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetPantsStripe1Color(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;       
        adjustments.Add(jersey);
        // pants_stripe_02
        jersey                                  = new Adjust_HueSaturateLightness(true);
        jersey.mask.isEnabled                   = true;
        jersey.mask.texture                     = cosmetic.PantsStripe2Mask.texture;
        jersey.mask.channel                     = Mask.MASK_CHANNEL.ALPHA;
        color                                   = TeamConfig_2m.instance.GetPantsStripe2Color(offense, preview);
        jersey.hue                              = color.Hue;
        jersey.saturation                       = color.Saturation;
        jersey.lightness                        = color.Lightness;       
        adjustments.Add(jersey);        
        // set jersey
        cosmetic.JerseyAdjusted                 = new Texture2D(cosmetic.JerseyBase.width, cosmetic.JerseyBase.height);
        TextureAdjustments.RenderAll(cosmetic.JerseyBase, ref cosmetic.JerseyAdjusted, adjustments);
        // [RESULT]: cosmetic.JerseyAdjusted texture
        yield return null;
        // Putting the tinted texture on the visible plane makes it the background of the final
        // capture.
        cosmetic.JerseyAdjustedPlane.material.mainTexture = cosmetic.JerseyAdjusted;
        //
        // [RENDER 4.]
        //
        cosmetic.TeamName[0].gameObject.SetActive   (preview? TeamConfig_2m.instance.PreviewTeam.ShowName : (offense? TeamConfig_2m.instance.MyTeam.ShowName : TeamConfig_2m.instance.OppTeam.ShowName));
        // The second team-name label always copies the visibility and text of the first.
        cosmetic.TeamName[1].gameObject.SetActive   (cosmetic.TeamName[0].gameObject.activeSelf);
        string                      teamName;
        string                      hex;
        teamName                                    = preview? TeamConfig_2m.instance.PreviewTeam.Name :
                                                            (offense? TeamConfig_2m.instance.MyTeam.Name : TeamConfig_2m.instance.OppTeam.Name);
        hex                                         = preview? TeamConfig_2m.instance.PreviewTeam.ColorName :
                                                              (offense? TeamConfig_2m.instance.MyTeam.ColorName : TeamConfig_2m.instance.OppTeam.ColorName);
        // TextMeshPro rich-text colour tag; for example hex "FF0000" and name "Bears" give
        // "<color=#FF0000>Bears</color>".
        cosmetic.TeamName[0].text                   = string.Format("<color=#{0}>{1}</color>", hex, teamName);
        cosmetic.TeamName[1].text                   = cosmetic.TeamName[0].text;
        cosmetic.Name.gameObject.SetActive          (true);
        cosmetic.FrontNumber.gameObject.SetActive   (true);
        cosmetic.BackNumber.gameObject.SetActive    (true);
        cosmetic.badge1of11.SetActive               (true);
        // Example: number 7 and name "smith" give the front and back text "7" in ColorNumber and
        // the name text "SMITH" in ColorName.
        string  num                                 = number.ToString();
        cosmetic.Name.text                          = string.Format("<color=#{1}>{0}</color>", name.ToUpper(), preview? TeamConfig_2m.instance.PreviewTeam.ColorName : (offense? TeamConfig_2m.instance.MyTeam.ColorName : TeamConfig_2m.instance.OppTeam.ColorName));
        cosmetic.FrontNumber.text                   = string.Format("<color=#{1}>{0}</color>", num, preview? TeamConfig_2m.instance.PreviewTeam.ColorNumber : (offense? TeamConfig_2m.instance.MyTeam.ColorNumber : TeamConfig_2m.instance.OppTeam.ColorNumber));
        cosmetic.BackNumber.text                    = string.Format("<color=#{1}>{0}</color>", num, preview? TeamConfig_2m.instance.PreviewTeam.ColorNumber : (offense? TeamConfig_2m.instance.MyTeam.ColorNumber : TeamConfig_2m.instance.OppTeam.ColorNumber));
        // Second capture, taken after the text, badge and tinted plane are in place.
        yield return Yielders.EndOfFrame;
        RenderTexture.active                        = cosmetic.renderTexture;
        cosmetic.JerseyTexture                      = new Texture2D(cosmetic.renderTexture.width, cosmetic.renderTexture.height,  TextureFormat.RGB24, false);
        cosmetic.JerseyTexture.ReadPixels(new Rect(0, 0, cosmetic.renderTexture.width, cosmetic.renderTexture.height), 0, 0);
        cosmetic.JerseyTexture.Apply();
        // A new Material copied from the white or black source gives each player an instance of
        // their own, which AssigningJersey records for later destruction.
        cosmetic.JerseyMaterial                     = isWhite ? new Material(cosmetic.Player_White_Source) : new Material(cosmetic.Player_Black_Source);
        cosmetic.JerseyMaterial.mainTexture         = cosmetic.JerseyTexture;
        RenderTexture.active                        = null;
        // [RESULT]: cosmetic.JerseyTexture / cosmetic.JerseyMaterial
        // DISABLE
        cosmetic.JerseyAdjustedPlane.gameObject.SetActive (false);
        cosmetic.TeamName[0].gameObject.SetActive         (false);
        cosmetic.TeamName[1].gameObject.SetActive         (false);
        cosmetic.Name.gameObject.SetActive                (false);
        cosmetic.FrontNumber.gameObject.SetActive         (false);
        cosmetic.BackNumber.gameObject.SetActive          (false);
        cosmetic.badge1of11.SetActive                     (false);
        // Frees the tinted intermediate; the base capture stays in JerseyBase until the start of
        // the next CreateJersey run destroys it.
        Destroy(cosmetic.JerseyAdjustedPlane.material.mainTexture);
        Destroy(cosmetic.JerseyAdjusted);
        yield return null;
    }
}
