/*
 * Holds the hero's per-attempt state (health, points, combo and frenzy) and drives three layered
 * animated sprites, each with a flipped translucent shadow. Init builds the sprites once from
 * textures and frame data cached in static dictionaries, then resets the numbers on every call.
 * Deinit disposes those cached textures so the next Init reloads them. Attack, AttackNothing and
 * BeAttacked are the input paths: they change health, combo and frenzy, play sounds and effects,
 * and write score, combo and hit records into the save data. Update copies sprite frames to the
 * shadows and counts down the frenzy timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using System.Text.RegularExpressions;

using Sce.PlayStation.HighLevel.GameEngine2D;

namespace SamuraiBeatdown
{
    public class Player : Node
    {
        /// <summary>
        /// This is the frenzy charge needed. Each successful hit adds 1 up to 30, and each miss or
        /// hit taken removes 6.
        /// </summary>
        private const int MAX_FRENZIES = 30;
        /// <summary>
        /// Seconds a frenzy lasts once started.
        /// </summary>
        private const float FRENZY_TIME = 15;

        public const int MAX_HEALTH = 100;

        private const int NUM_COMBO_SEGMENTS = 15;
        private const int MAX_COMBO_MULTIPLIER = 3;

        private const float ATTACK_TIME = 0.2f;

        private const int SWIPE_YPOS = 30;
        private const int SWIPE_LEFT_XPOS = -120;
        private const int SWIPE_RIGHT_XPOS = -120;

        // dictionaries defining available textures and texture coords, mapping filename of textures to the relevant object
        private static Regex XML_FILE_REGEX = new Regex(@".?Hero([0-9]+).xml");
        /// <summary>
        /// Static caches keyed by file path and shared by all Player instances, so each texture and
        /// frame file is loaded once until Deinit clears them.
        /// </summary>
        private static Dictionary<string, TextureInfo> textures = new Dictionary<string, TextureInfo>();
        private static Dictionary<string, TextureCoordsDictionary> textureCoords = new Dictionary<string, TextureCoordsDictionary>();

        private const int NUM_PLAYER_TEXTURES = 3; // how many distinct 2D player models exist, for the permutations available at the time of this line's writing

        public EffectManager EffectManager;

        // find the number of each textue dynamically, rather than hard-coding the exact paths
        public TextureInfo PlayerTexture(int num)
        {
            // Builds the path from the number, e.g. 2 gives Hero2.png, and loads and caches the
            // texture on the first request.
            string textureName = "/Application/Content/Player/Hero" + num + ".png";
            if (!textures.ContainsKey(textureName))
            {
                textures[textureName] = new TextureInfo(new Texture2D(textureName, false));
            }
            return textures[textureName];
        }
        public TextureCoordsDictionary PlayerTextureCoords(int num)
        {
            string fileName = "/Application/Content/Player/Hero" + num + ".xml";
            if (!textureCoords.ContainsKey(fileName))
            {
                textureCoords[fileName] = PackedTextureReader.Read(fileName);
            }
            return textureCoords[fileName];
        }

        public static Player Instance; // singleton
        private bool m_initialised;
        /// <summary>
        /// True only while Init runs, so resetting the combo there plays no lose-combo sound.
        /// </summary>
        private bool m_initialising;

        // throughout the game
        private float m_frenzyAmount;
        private float m_frenzyTimeRemaining;

        // specific to this level attempt
        private int m_points;
        private int m_health;
        private int formerMultiplier;
        private int m_combo;

        // graphics
        AnimatedSprite[] m_playerSprites;
        AnimatedSprite[] m_playerShadows;



        // GAME DATA STUFF

        // where to save progress
        private int m_levelNumber;
        private int m_levelDifficulty;

        // GAME STATES VARIABLES

        public bool IsRunningDeath { get { return m_playerSprites[0].CurrentAnimationName == "death"; } }
        // how fast the animations play
        public float FrameTime { set { foreach (AnimatedSprite sprite in m_playerSprites) sprite.FrameTime = value; } }

        /// <summary>
        /// Full when the charge reaches 30. FrenzyPercent gives the same charge as a value from 0
        /// to 1, e.g. 15 gives 0.5.
        /// </summary>
        public bool GotFrenzy { get { return m_frenzyAmount >= MAX_FRENZIES; } }
        public float FrenzyPercent { get { return m_frenzyAmount / MAX_FRENZIES; } }

        public bool InFrenzy { get; set; }
        /// <summary>
        /// Fraction of the 15-second frenzy left, e.g. 6 s remaining gives 0.4.
        /// </summary>
        public float FrenzyTimePercent { get { return m_frenzyTimeRemaining / FRENZY_TIME; } }

        public int Points
        {
            get { return m_points; }
            private set
            {
                m_points = value;
                // Each score change is written straight into the save data for the current level
                // and difficulty whenever game data exists.
                if (Game.Instance != null && Game.Instance.GameData != null)
                {
                    Game.Instance.GameData.LevelsData[m_levelNumber].DifficultiesData[m_levelDifficulty].SetCurrentScore(m_points);
                }
            }
        }

        public int Health
        {
            get { return m_health; }
            // Clamped to 0..100, so e.g. 10 health minus 20 lands on 0 rather than -10.
            private set { m_health = Math.Max(0, Math.Min(MAX_HEALTH, value)); }
        }

        // u can get a multiplier either from combos (normal multiplier) or everything being really good (the frenzy multiplier) or both
        public int TotalMultiplier
        {
            get
            {
                // Frenzy doubles the combo multiplier, e.g. combo multiplier 2 during frenzy gives
                // 4.
                return ComboMultiplier * (InFrenzy ? 2 : 1);
            }
        }
        public int ComboMultiplier
        {
            // Steps up every 15 combo hits: combo 0-14 gives 1, 15-29 gives 2, 30-44 gives 3, and
            // the Combo cap of 45 gives 4.
            get { return (Combo / NUM_COMBO_SEGMENTS) + 1; }
        }
        public float ComboPercent
        {
            // Progress within the current 15-hit step, e.g. combo 20 gives 5/15, about 0.33.
            get { return (Combo % NUM_COMBO_SEGMENTS) / ((float)NUM_COMBO_SEGMENTS); }
        }
        public int Combo // to prevent this going off the top of the screen
        {
            get
            {
                // Caps the combo used for the multiplier and display at 15 times 3, i.e. 45, while
                // RawCombo keeps counting.
                return Math.Min(RawCombo, NUM_COMBO_SEGMENTS * MAX_COMBO_MULTIPLIER);
            }
        }
        public int RawCombo
        {
            get { return m_combo; }
            private set
            {
                m_combo = value;
                // Compares against the multiplier from the previous set. A drop plays the lose
                // sound unless the level is paused or Init is running, and a rise to 2 or more
                // plays the matching Combo_x sound.
                if (ComboMultiplier < formerMultiplier && !Level.Instance.Paused)
                {
                    if (!m_initialising)
                        SoundEffectManager.Instance.PlaySound("LoseCombo.wav");
                }
                else if (ComboMultiplier > formerMultiplier && ComboMultiplier > 1)
                {
                    SoundEffectManager.Instance.PlaySound("Combo_x" + ComboMultiplier + ".wav");
                }


                // add any new combo data to the save
                if (Game.Instance != null && Game.Instance.GameData != null)
                {
                    // The uncapped combo is saved, not the capped Combo.
                    Game.Instance.GameData.LevelsData[m_levelNumber].DifficultiesData[m_levelDifficulty].SetCurrentCombo(RawCombo);
                }
                // Updated last so the next set compares against this value.
                formerMultiplier = ComboMultiplier;
            }
        }

        public Player()
        {
            m_initialised = false;
            EffectManager = new EffectManager();
        }

        public void Init(int levelNumber, int levelDifficulty)
        {
            m_initialising = true;

            // Sprites, shadows and effects are built only on the first Init after construction or
            // Deinit. Later calls only reset defaults and numbers.
            if (!m_initialised)
            {
                // graphics
                EffectManager.Init();

                List<string> empties = new List<string>();
                for (int i = 1; i <= NUM_PLAYER_TEXTURES; ++i)
                {
                    // The combined name list is passed to AddEmpties on each sprite's frame
                    // dictionary below, so all three animation sets work from the same frame
                    // names.
                    empties.AddRange(PlayerTextureCoords(i).NonEmptyNames()); // frames that exist in one texture might not exist in the other
                }

                m_playerSprites = new AnimatedSprite[NUM_PLAYER_TEXTURES];
                m_playerShadows = new AnimatedSprite[NUM_PLAYER_TEXTURES];

                for (int i = 0; i < NUM_PLAYER_TEXTURES; ++i)
                {
                    TextureCoordsDictionary coords = new TextureCoordsDictionary(PlayerTextureCoords(i + 1));
                    coords.AddEmpties(empties);

                    // add sprite
                    AnimationDictionary animations = new AnimationDictionary(coords);
                    AnimatedSprite sprite = new AnimatedSprite(PlayerTexture(i + 1), animations);

                    // also add shadow
                    AnimatedSprite shadow = new AnimatedSprite(sprite.TextureInfo, animations);
                    // The shadow uses the same texture and animations, flipped vertically, black
                    // at 8% opacity and placed one sprite height below.
                    shadow.FlipV = true;
                    shadow.Color = new Vector4(0, 0, 0, 0.08f);
                    shadow.ScreenPosition = new Vector2(
                        sprite.ScreenPosition.X,
                        sprite.ScreenPosition.Y - sprite.Quad.S.Y
                    );

                    // slow them down
                    sprite.FrameTime = 1.0f / 34.0f;
                    shadow.FrameTime = sprite.FrameTime;

                    AddChild(sprite);
                    AddChild(shadow);
                    m_playerSprites[i] = sprite;
                    m_playerShadows[i] = shadow;
                }
            }

            // set defaults
            foreach (AnimatedSprite sprite in m_playerSprites)
            {
                sprite.DefaultAnimation = "run";
            }
            foreach (AnimatedSprite shadow in m_playerShadows)
            {
                shadow.DefaultAnimation = "run";
            }

            // data
            m_levelNumber = levelNumber;
            m_levelDifficulty = levelDifficulty;


            // Setting these through their properties also writes the reset score and combo into
            // the save data.
            Health = MAX_HEALTH;
            Points = 0;
            RawCombo = 0;

            m_frenzyAmount = 0;
            m_frenzyTimeRemaining = 0;
            InFrenzy = false;

            // graphics
            FrameTime = 1.0f / 34.0f;

            // final
            m_initialised = true;
            ResumeSchedulerAndActions();

            m_initialising = false;
        }

        public void Die()
        {
            SoundEffectManager.Instance.PlaySound("Death.wav");
            foreach (AnimatedSprite sprite in m_playerSprites)
            {
                sprite.RunAnimation("death", false);
                // Death plays once, and clearing the default animation keeps the sprites from
                // going back to run afterwards, which IsRunningDeath relies on.
                sprite.DefaultAnimation = null;
            }
        }

        public void Deinit()
        {
            // graphics
            EffectManager.Deinit();
            // Disposes every cached texture and then empties both caches so the next PlayerTexture
            // call loads from disk again.
            foreach (TextureInfo textureInfo in textures.Values)
            {
                textureInfo.Texture.Dispose();
                textureInfo.Dispose();
            }
            textures.Clear();
            textureCoords.Clear();
            m_playerSprites = null;
            m_playerShadows = null;
            RemoveAllChildren(true);

            // final
            m_initialised = false;
        }



        public override void Update(float dt)
        {
            // With Game.PLAY_PERFECTLY set, a full charge starts a frenzy here on its own.
            if (Game.PLAY_PERFECTLY && GotFrenzy)
            {
                StartFrenzy();
            }



            // graphics stuff
            for (int i = 0; i < m_playerSprites.Length; ++i)
            {
                // update sprite & shadow
                m_playerSprites[i].Update(dt);
                // The sprite's frame is copied to its shadow on every update so the two stay in
                // step.
                m_playerShadows[i].SetCurrentFrame(m_playerSprites[i].GetCurrentFrame());


                float height = m_playerSprites[i].Quad.S.Y;

                // manually fix the spacing of the sprites, to prevent texture bleeding
                m_playerSprites[i].ScreenPosition = new Vector2(
                    0, 
                    0
                );
                // The sprite sits at the node origin and the shadow one sprite height below it.
                // This is set every frame because frame changes can change the quad height.
                m_playerShadows[i].ScreenPosition = new Vector2(
                    0, 
                    -height
                );
            }



            if (InFrenzy)
            {
                m_frenzyTimeRemaining -= dt;
                // The timer may drop below zero within one update. StopFrenzy runs on the first
                // update where it reaches 0 or less.
                if (m_frenzyTimeRemaining <= 0)
                {
                    StopFrenzy();
                }
            }

            EffectManager.Update(dt);

            base.Update(dt);
        }

        private void PlaySwipeSound()
        {
            int swipeVersion = Game.Instance.Rand.Next(1, 4);
            SoundEffectManager.Instance.PlaySound("SwipeMiss0" + swipeVersion + ".wav"); 
        }
        private void PlayInjuredSound()
        {
            int injuredVersion = Game.Instance.Rand.Next(0, 3);
            SoundEffectManager.Instance.PlaySound("Injured" + injuredVersion + ".wav"); 
        }

        public void Attack(EnemyAttack attack, double time, bool fromRight)
        {
            // The enemy attack grades the tap by its time, and that grade drives every effect
            // below.
            PlayerAttackSuccessLevel success = attack.BeAttacked(time);

            // special case, if tutorial and not perfect, tapped early
            if (ScreenManager.Instance.m_tutorial && success != PlayerAttackSuccessLevel.PERFECT &&
                TutorialScreen.Instance != null)
            {
                TutorialScreen.Instance.TappedEarly();
            }

            Game.Instance.GameData.AttackedEnemy(m_levelNumber, m_levelDifficulty, attack.EnemyName, success);

            // The health change comes from the grade and is clamped by the Health setter.
            Health += success.GetHealthChange();


            foreach (AnimatedSprite sprite in m_playerSprites)
            {
                sprite.RunAnimation(fromRight ? "attackright" : "attackleft", false);
            }

            EffectManager.AddSwordSwipe(
                Position + new Vector2(
                    (float)(fromRight ? SWIPE_LEFT_XPOS : SWIPE_RIGHT_XPOS),
                    SWIPE_YPOS)
                    * Game.Instance.ProportionalScreenSizeScaling,
                fromRight);

            // A failed grade breaks the combo, removes 6 frenzy charge when the charge is not full
            // and no frenzy is running, and returns before AddCoins so it scores nothing.
            if (success == PlayerAttackSuccessLevel.FAILED)
            {
                RawCombo = 0;

                // lose a fifth of the max frenzy for missing
                if (!GotFrenzy && !InFrenzy)
                    m_frenzyAmount = Math.Max(m_frenzyAmount - MAX_FRENZIES * 0.2f, 0);

                PlaySwipeSound();
                return; // no coins for this attack!
            }
            else // any kind of hit adds to combo
            {
                ++RawCombo;

                // The charge is frozen once full or during a frenzy, so hits then do not build
                // toward the next one.
                if (!GotFrenzy && !InFrenzy)
                    m_frenzyAmount = Math.Min(m_frenzyAmount + 1, MAX_FRENZIES);
            }

            PlaySwipeSound();
            AddCoins(success);
        }
        public void AttackNothing(bool fromRight)
        {
            PlaySwipeSound();
            foreach (AnimatedSprite sprite in m_playerSprites)
            {
                sprite.RunAnimation(fromRight ? "attackright" : "attackleft", false);
            }
            EffectManager.AddSwordSwipe(
                Position + new Vector2(
                        (float)(fromRight ? SWIPE_LEFT_XPOS : SWIPE_RIGHT_XPOS), 
                        SWIPE_YPOS) 
                        * Game.Instance.ProportionalScreenSizeScaling,
                fromRight);
        }
        public void BeAttacked(bool fromRight)
        {
            ScreenPulser.Instance.Pulse(fromRight);

            // Frenzy makes the player immune to damage. Otherwise each hit costs 20, so five hits
            // empty full health.
            if (!InFrenzy) // not if in frenzy mode
            {
                Health -= 20;
            }


            // Getting hit breaks the combo even during a frenzy.
            RawCombo = 0;

            // lose a fifth of the max frenzy for getting hit
            if (!GotFrenzy && !InFrenzy)
                m_frenzyAmount = Math.Max(m_frenzyAmount - MAX_FRENZIES * 0.2f, 0);

            Game.Instance.GameData.AttackedByEnemy(m_levelNumber, m_levelDifficulty);

            // The injured sound plays only while the player is still alive.
            if (Health > 0)
            {
                PlayInjuredSound();
            }
        }

        public void AddCoins(PlayerAttackSuccessLevel success)
        {
            float scoreMultiplier = ComboMultiplier;
            if (InFrenzy) scoreMultiplier = scoreMultiplier * 2; // frenzy points count for double!

            // Floor of the grade's points times the multiplier, e.g. a grade worth 10 at combo
            // multiplier 3 during a frenzy adds 60.
            Points += (int)Math.Floor(success.GetPoints() * scoreMultiplier);
        }
        
        
        public void StartFrenzy()
        {
            // Frenzy refills health, spends the whole charge and starts the timer at 15 seconds.
            Health = MAX_HEALTH;
            m_frenzyAmount = 0;
            InFrenzy = true;
            m_frenzyTimeRemaining = FRENZY_TIME;

            // Animations play faster during a frenzy: 1/50 s per frame instead of the normal 1/34.
            FrameTime = 1.0f / 50.0f;

            SoundEffectManager.Instance.PlaySound("FrenzyIN.wav");
            ScreenFlasher.Instance.FlashWhite();

            SoundEffectManager.Instance.PlaySound("FrenzyLOOP.wav");
        }
        public void StopFrenzy(bool withSound=true)
        {
            // The exit sound and flash happen only when a frenzy was running, so calling this
            // outside a frenzy just resets state quietly.
            if (InFrenzy)
            {
                if (withSound)
                {
                    SoundEffectManager.Instance.PlaySound("FrenzyOUT.wav");
                }
                ScreenFlasher.Instance.FlashWhite();
            }

            InFrenzy = false;
            FrameTime = 1.0f / 34.0f;


            // The loop sound and animation speed are reset on every call, whatever the state.
            SoundEffectManager.Instance.StopSound("FrenzyLOOP.wav");
            // Zero-time updates reposition both backgrounds without moving them on.
            ParallaxFrenzyBackground.Instance.Update(0); // position if i stop it
            ParallaxBackground.Instance.Update(0);
        }
    }
}
