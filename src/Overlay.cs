/*
 * Darkens the screen for pauses and tutorials, and drives the mission panel shown while paused.
 * Overlay keeps two layers: a full-screen black rectangle, and an optional full-screen sprite that
 * shows one of several precomputed cutout textures. CreateTutorialTextures must run before Init
 * with bTutorial set, because Init reads the first texture. Show, ForceShowBasic and Update then
 * set the alpha of both layers from the overlay type, a phase value and the light brightness.
 * PauseMissionsPanel records which missions were still incomplete when it was built, and refreshes
 * only their star textures each time it is shown.
 */
using UnityEngine;

public class Overlay
{
   public enum EType
   {
      /// <summary>
      /// None and Basic are negative so they get no slot in the texture table. Only the values from
      /// OrderCombat up to, but not including, MAX index m_texTutorialOverlays.
      /// </summary>
      None         = -2,
      Basic        = -1,
      OrderCombat = 0,
      TargetUnit,
      Castle,
      MainCamp,
      TargetTower,
      BuildTower,
      BuyWarriors,
      ShowSoul,
      ShowTemple,
      Repair,
      SeeedUp,
      MAX,
   };

   protected Lights            m_lights              = null;
   protected bool              m_bVisible            = false;
   protected bool              m_bForceShowBasic     = false;
   protected Sprite2D          m_spriteOverlay       = null;
   protected Rectangle2D       m_rectOverlay         = null;
   protected Overlay.EType     m_eType               = Overlay.EType.None;
   protected Phase             m_phaseBasicOverlayStrength;
   protected FixedPoint        m_fAlphaMult          = 1;
   protected bool              m_bUpdateEnabled      = true;
   /// <summary>
   /// Holds one prebuilt cutout texture per tutorial type, indexed by the enum value, so it has MAX
   /// slots.
   /// </summary>
   protected FastTexture[]     m_texTutorialOverlays = new FastTexture[(int)Overlay.EType.MAX];

   public Overlay() {}

   public bool Visible
   {
      get { return m_bVisible; }
   }

   protected void RecalculateVisibility()
   {
      // The overlay counts as visible when a pause forces it or when any type other than None is
      // set.
      m_bVisible = m_bForceShowBasic || (Type != Overlay.EType.None);
   }

   public bool ForceShowBasic
   {
      get { return m_bForceShowBasic; }
      set
      {
         m_bForceShowBasic = value;
         RecalculateVisibility();
      }
   }

   public Overlay.EType Type
   {
      get { return m_eType; }
   }

   public Rectangle2D RectOverlay
   {
      get { return m_rectOverlay; }
   }

   public Phase PhaseBasicOverlayStrength
   {
      set { m_phaseBasicOverlayStrength = value; }
      get { return m_phaseBasicOverlayStrength; }
   }

   public FixedPoint AlphaMult
   {
      set { m_fAlphaMult = value; }
      get { return m_fAlphaMult; }
   }

   public bool UpdateEnabled
   {
      set { m_bUpdateEnabled = value; }
      get { return m_bUpdateEnabled; }
   }

   /// <summary>
   /// Builds a quarter-resolution screen texture filled with colourOverlay, and scales the cutout
   /// into a frame at vFrameCorner. Inside that frame, a cutout pixel replaces the fill only where
   /// its alpha is lower than the fill's alpha. For example, a 512x256 cutout gives a 128x64 frame,
   /// which becomes 192x64 when FixX is 1.5 and the vertical factor is 1.
   /// </summary>
   protected Texture2D CreateOverlay(Texture2D texCutout, FixedVector2 vFrameCorner, bool bStretch, Color32 colourOverlay)
   {
      const int cnTexCutScale = 4;

      FixedVector2 vFrameSize = new FixedVector2(texCutout.width/cnTexCutScale, texCutout.height/cnTexCutScale);
      // Stretched frames scale their height with FixY; the others keep the aspect ratio through
      // FixNoStretch.
      if (bStretch)
      {
         vFrameSize = new FixedVector2(vFrameSize.x*Stage.FixX, vFrameSize.y*Stage.FixY);
      }
      else
      {
         vFrameSize = new FixedVector2(vFrameSize.x*Stage.FixX, vFrameSize.y*Stage.FixNoStretch);
      }
      FixedRect rect = new FixedRect(vFrameCorner.x/cnTexCutScale, vFrameCorner.y/cnTexCutScale, vFrameSize.x, vFrameSize.y);

      Texture2D texTgt = new Texture2D(Stage.ScreenWidth/cnTexCutScale, Stage.ScreenHeight/cnTexCutScale, TextureFormat.ARGB32, false);
      Color32[] cols   = texTgt.GetPixels32();
      Color32[] colsSrc = texCutout.GetPixels32();

      for (int n=cols.Length, i=0; i<n; i++)
      {
         cols[i] = colourOverlay;
      }

      // Clips the frame to the target texture and rounds inward, so only whole pixels inside both
      // the frame and the texture are written.
      int min_y = MathFixed.CeilToInt(MathFixed.Max(0, rect.yMin));
      int max_y = MathFixed.FloorToInt(MathFixed.Min(texTgt.height-1, rect.yMax));

      int min_x = MathFixed.CeilToInt(MathFixed.Max(0, rect.xMin));
      int max_x = MathFixed.FloorToInt(MathFixed.Min(texTgt.width-1, rect.xMax));

      int width  = max_x - min_x;
      int height = max_y - min_y;

      int offset_tgt = texTgt.width;
      int ymax_tgt   = texTgt.height - 1;

      // Source rows are measured from the top of the frame, so a higher target row maps to a lower
      // source row. Rounding and clamping keep both row indices inside the cutout.
      int ymin_src = MathFixed.RoundToInt(MathFixed.Clamp((rect.height - (min_y - rect.yMin)) / rect.height * texCutout.height, 0, texCutout.height-1));
      int ymax_src = MathFixed.RoundToInt(MathFixed.Clamp((rect.height - (max_y - rect.yMin)) / rect.height * texCutout.height, 0, texCutout.height-1));

      int dy = ymax_src - ymin_src;

      int xmin_src = MathFixed.RoundToInt(MathFixed.Clamp((min_x - rect.xMin) / rect.width * texCutout.width, 0, texCutout.width-1));
      int xmax_src = MathFixed.RoundToInt(MathFixed.Clamp((max_x - rect.xMin) / rect.width * texCutout.width, 0, texCutout.width-1));

      for (int y=min_y; y<=max_y; y++)
      {
         // Target rows are written flipped, because (ymax_tgt - y) turns row y into its mirrored
         // position in the pixel array.
         int i_tgt = (ymax_tgt - y) * offset_tgt + min_x;

         // Picks the source row by integer linear interpolation between ymin_src and ymax_src
         // across the clipped height.
         int start_src = (ymin_src + dy * (y - min_y) / (height))*texCutout.width;

         int i_start = start_src + xmin_src;
         int i_end   = start_src + xmax_src;
         int i_d     = i_end - i_start;
         for (int x=0; x<=width; x++)
         {
            int i_src = i_start + (i_d*x)/width;
            // Keeps the more transparent of the cutout pixel and the fill, which is how the
            // highlight hole shows through the dark overlay.
            cols[i_tgt] = (colsSrc[i_src].a < cols[i_tgt].a) ? colsSrc[i_src] : colourOverlay;
            i_tgt++;
         }
      }

      texTgt.SetPixels32(cols);
      texTgt.Apply();

      return texTgt;
   }

   /// <summary>
   /// texTutorialHighlights must hold at least MAX textures, in enum order, since each index i is
   /// read for its own type. The switch covers every value from 0 to MAX-1, so each texture gets
   /// its own corner.
   /// </summary>
   public void CreateTutorialTextures(Texture2D[] texTutorialHighlights)
   {
      FixedVector2 vPos=Vector2.zero;
      Color32 colOverlay = new Color32(0,0,0,255);

      bool bWidthOriented = false;
      for (int i=0; i<(int)Overlay.EType.MAX; i++)
      {
         Overlay.EType eOverlay = (Overlay.EType)i;

         switch (eOverlay)
         {
            case EType.OrderCombat: vPos = new FixedVector2(326, 0); bWidthOriented = false; break;
            case Overlay.EType.TargetUnit: vPos = new FixedVector2(290, 110); bWidthOriented = true; break;
            case Overlay.EType.SeeedUp: vPos = new FixedVector2(-10, 20); bWidthOriented = true; break;
            case Overlay.EType.Castle: vPos = new FixedVector2(215, 20); bWidthOriented = true; break;
            case Overlay.EType.MainCamp: vPos = new FixedVector2(295, 95); bWidthOriented = true; break;
            case Overlay.EType.TargetTower: vPos = new FixedVector2(273, 92); bWidthOriented = true; break;
            case Overlay.EType.BuildTower: vPos = new FixedVector2(236, 104); bWidthOriented = true; break;
            case Overlay.EType.BuyWarriors: vPos = new FixedVector2(271, 71); bWidthOriented = true; break;
            case Overlay.EType.ShowSoul: vPos = new FixedVector2(292, 145); bWidthOriented = true; break;
            // Moves the temple highlight down on wider screens. For example, a FixY/FixX ratio of
            // 1.2 gives a y of 315 + 0.2*100 = 335 before scaling.
            case Overlay.EType.ShowTemple: FixedPoint fWideScreenOffset = 100; vPos = new FixedVector2(290, 315 + (Stage.FixY/Stage.FixX - 1) * fWideScreenOffset); bWidthOriented = false; break;
            case Overlay.EType.Repair: vPos = new FixedVector2(271, 71); bWidthOriented = true; break;
         }

         // Width-oriented highlights keep their aspect ratio (FixNoStretch vertically) and are
         // passed to CreateOverlay with bStretch false. The others follow FixY and stretch.
         if (bWidthOriented)
         {
            vPos = new FixedVector2(vPos.x*Stage.FixX, vPos.y*Stage.FixNoStretch);
         }
         else
         {
            vPos = new FixedVector2(vPos.x*Stage.FixX, vPos.y*Stage.FixY);
         }

         m_texTutorialOverlays[i] = new FastTexture(CreateOverlay(texTutorialHighlights[i], vPos, !bWidthOriented, colOverlay), 1.0f);
      }
   }

   /// <summary>
   /// Both layers start fully transparent and share the same depth. The sprite exists only in
   /// tutorial mode, and it starts with the first tutorial texture.
   /// </summary>
   public void Init(World world, Lights lights, bool bTutorial, int nDepth)
   {
      m_lights = lights;
      m_rectOverlay       = world.Rectangles.Create();
      m_rectOverlay.Colour= Color.black;
      m_rectOverlay.ResizeToFullScreen();
      m_rectOverlay.Depth = nDepth;
      m_rectOverlay.Alpha = 0;

      if (bTutorial)
      {
         m_spriteOverlay = world.Sprites.Create();
         m_spriteOverlay.Texture = m_texTutorialOverlays[0];
         m_spriteOverlay.ResizeToFullScreen();
         m_spriteOverlay.CenterPos = new FixedVector2(Stage.ScreenWidth/2, Stage.ScreenHeight/2);
         m_spriteOverlay.Depth = nDepth;
         m_spriteOverlay.Alpha = 0;
      }
   }

   /// <summary>
   /// Needs Init to have been called with bTutorial true, since it writes to the sprite. None and
   /// Basic map to a null texture, so the sprite stays hidden.
   /// </summary>
   public void Show(Overlay.EType eOverlay)
   {
      m_eType = eOverlay;

      int eOverlayIndex = (int)eOverlay;
      // A negative index means a type with no texture, so the table is not read.
      FastTexture texOverlay = eOverlayIndex<0 ? null : m_texTutorialOverlays[eOverlayIndex];

      m_spriteOverlay.Texture = texOverlay;
      RecalculateVisibility();
      // Applies the new alphas at once rather than waiting for the next update.
      Update();
   }

   public void Hide()
   {
      m_eType = Overlay.EType.None;
      m_spriteOverlay.Texture = null;
   }

   /// <summary>
   /// Fades the basic alpha in with the phase. For example, an InvValue of 0.25 gives 1 - 0.25^1.5
   /// = 0.875, and an InvValue of 0 gives full strength.
   /// </summary>
   protected FixedPoint GetPauseOverlayAlpha()
   {
      FixedPoint fStrength = 1 - MathFixed.Pow(m_phaseBasicOverlayStrength.InvValue, 1.5f);
      FixedPoint fAlpha = GetOverlayAlpha() * fStrength * AlphaMult;
      return fAlpha;
   }

   protected FixedPoint GetOverlayAlpha()
   {
      FixedPoint fLightsBrightness = 1;
      if (m_lights!=null)
      {
         fLightsBrightness = m_lights.Brightness;
      }
      else
      {
         fLightsBrightness = 1;
      }
      // Averages a constant with the current light brightness. With no Lights object, the
      // brightness counts as 1.
      FixedPoint fAlpha = (Global.Consts.Tutorial.BasicOverlayAlpha + fLightsBrightness)/2;
      return fAlpha;
   }

   public void Update()
   {
      if (m_bUpdateEnabled)
      {
         // A forced pause takes precedence over the type. Basic gets the plain alpha, and every
         // other case, including when nothing is visible, uses the phased pause alpha.
         bool bPauseHighlight = Visible && m_bForceShowBasic;
         bool bBasicHighlight = Visible && (m_eType == Overlay.EType.Basic);
         m_rectOverlay.Alpha = bPauseHighlight ? GetPauseOverlayAlpha() : (bBasicHighlight ? GetOverlayAlpha() : GetPauseOverlayAlpha());

         if (m_spriteOverlay!=null)
         {
            FixedPoint fAlpha = GetOverlayAlpha();
            // The tutorial sprite shows only while visible, when no pause is forcing the basic
            // overlay, and when a texture is set.
            bool bTutorialHighlight = Visible && !m_bForceShowBasic && (m_spriteOverlay.Texture != null);
            m_spriteOverlay.Alpha = bTutorialHighlight ? fAlpha : 0;
         }
      }
   }
};

public class PauseMissionsPanel : MissionsPanel
{
   protected Battle                 m_battle;
   protected int                    m_nMissionsCount;
   protected FastTexture[]          m_texMissionProgressPics;
   protected System.Collections.Generic.List<bool> m_allUpdatableMissionsList;


   /// <summary>
   /// Builds the pause panel with Surrender and Resume buttons. The list of updatable missions is
   /// taken after UpdateMissions, so it reflects mission state at that moment.
   /// </summary>
   public PauseMissionsPanel(Battle battle,
                             MissionsPanelElements missionPanelElements,
                             CommonElements commonElements,
                             FastTexture texBtnClose,
                             int nDepth)
   : base(battle, commonElements, missionPanelElements.m_texMissionsPanelPics, texBtnClose, MissionBars.ESpacing.Pause, nDepth)
   {
      m_battle = battle;
      m_texMissionProgressPics = missionPanelElements.m_texMissionProgressPics;

      CreateMissionsButton(ref m_btnLeft, EMissionsPanelPic.BtnSurrender, "Surrender");
      CreateMissionsButton(ref m_btnRight, EMissionsPanelPic.BtnResume, "Resume");

      VisiblePanelPos = new FixedVector2(Stage.ScreenWidth/2, 250*Stage.FixY);
      HiddenPanelPos  = new FixedVector2(Stage.ScreenWidth/2, -800*Stage.FixY);

      ShowPanelDuration = Global.Consts.Battle.Pause.PanelShowDuration;
      HidePanelDuration = Global.Consts.Battle.Pause.PanelHideDuration;

      UpdateMissions();
      CreateUpdatableMissionsList();
   }

   public override bool Visible
   {
      set 
      {
         // Progress textures are refreshed only when the panel becomes visible, not when it is
         // hidden.
         base.Visible = value;
         if (Visible)
         {
            UpdateMissionProgressTextures();
         }
      }
      get {
         return base.Visible;
      }
   }

   /// <summary>
   /// Marks each active mission that was not yet completed. Only those get their progress textures
   /// redrawn later, and completed ones keep whatever texture they already had.
   /// </summary>
   protected void CreateUpdatableMissionsList()
   {
      m_nMissionsCount = m_battle.MissionStatus.GetActiveMissionsCount();
      m_allUpdatableMissionsList = new System.Collections.Generic.List<bool>(m_nMissionsCount);
      for (int nIndex = 0; nIndex < m_nMissionsCount; ++nIndex)
      {
         Mission currentMission = m_battle.MissionStatus.GetCurrentMission(nIndex);

         bool bUpdatable = !currentMission.Completed;
         m_allUpdatableMissionsList.Add(bUpdatable);
      }
   }

   /// <summary>
   /// The progress pictures are ordered as failed at index 0, in progress at index 1 and success at
   /// index 2. Any status other than Failed or Success uses the middle picture.
   /// </summary>
   protected FastTexture GetMissionProgressTexture(MissionStatus.EStatus eProgress )
   {
      switch (eProgress)
      {
         case MissionStatus.EStatus.Failed:  return m_texMissionProgressPics[0];
         case MissionStatus.EStatus.Success: return m_texMissionProgressPics[2];
         default:                            return m_texMissionProgressPics[1];
      }
   }

   /// <summary>
   /// Assumes the star sprite list holds at least as many entries as the mission count that was
   /// recorded when the panel was built.
   /// </summary>
   protected void UpdateMissionProgressTextures( )
   {
      for( int i = 0; i < m_nMissionsCount; ++i )
      {
         if( m_allUpdatableMissionsList[i] )
         {
            MissionStatus.EStatus progress = m_battle.MissionStatus.GetStatus(i);
            MissionBars.SpriteMissionStarsList[i].Texture = GetMissionProgressTexture(progress);
            // Resizes the sprite after each swap, so a different texture keeps its own
            // proportions.
            MissionBars.SpriteMissionStarsList[i].ResizeToTextureFixNoStretch();
         }
      }
   }
};
