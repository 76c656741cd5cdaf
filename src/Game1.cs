/*
 * Runs a brick-breaking game as one XNA Game object, with one field, gameState, deciding what
 * happens on each frame. The constructor and Initialize read saved settings, save slots and high
 * scores from the game's folder under LocalApplicationData, and LoadContent fills the texture
 * dictionary and the ordered map list. Each Update calls UpdateInput to change screens on key or
 * click edges; only in the Game state, and only while the window is active, does it move the
 * paddle, bricks, balls, lasers, barrels and monsters. Draw renders from the same gameState. All
 * play objects hold screen coordinates that include offset, so LoadNextLevel must build them
 * before play and ChangeResolution re-bases them when the offset changes.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Arkanoid
{
    /// <summary>
    /// Owns the whole game loop and all game state; every screen, menu and level is handled inside
    /// this one class through the gameState switch in UpdateInput, Update and Draw.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private int bloomSettingsIndex=0;
        /// <summary>
        /// Post-process component whose Settings are swapped by Draw for short flash effects and
        /// put back to the "Subtle" preset by ResetBloom; its Visible flag follows bloomOn.
        /// </summary>
        private BloomPostprocess.BloomComponent bloom;


        GraphicsDeviceManager graphics;
        /// <summary>
        /// Static copy of the graphics device, set in Initialize only after ApplyChanges, and reset
        /// when the options menu applies a new resolution.
        /// </summary>
        public static GraphicsDevice device;

        /// <summary>
        /// Content manager built in the constructor from the game's Services; every texture and the
        /// font come through it, and UnloadContent unloads them all at once.
        /// </summary>
        public ContentManager content;
        public SpriteBatch sBatch;
        SpriteFont _font;

        /// <summary>
        /// Current screen. UpdateInput reads and changes it, Update simulates only in the Game
        /// case, and Draw picks what to render from it.
        /// </summary>
        GameState gameState;
        /// <summary>
        /// Screen that Escape returns to from the load, save, options and high-score screens; the
        /// main menu and pause menu set it to themselves on each frame they are shown.
        /// </summary>
        GameState lastGameState = GameState.MenuScreen;

        /// <summary>
        /// Textures keyed as "Folder\\name" (folder under ./Images, file name without its last four
        /// characters), filled once by LoadGraphics and looked up by string everywhere else.
        /// </summary>
        public Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Bricks of the current level, rebuilt by LoadNextLevel; Update removes at most one per
        /// frame through brickToDelete.
        /// </summary>
        List<Brick> bricks = new List<Brick>();
        /// <summary>
        /// Balls in play; entries flagged Gone are removed each frame, and an empty list costs a
        /// life.
        /// </summary>
        List<Ball> balls = new List<Ball>();
        List<Laser> laserBeams = new List<Laser>();
        /// <summary>
        /// Instance generator used for barrel, monster and idle-helper spawning; the static random
        /// below serves RandomBetween for code that has no instance.
        /// </summary>
        Random rand = new Random();
        public static Random random = new Random();
        List<Monster> monsters = new List<Monster>();
        List<Barel> barels = new List<Barel>();
        List<string> mapList = new List<string>();

        /// <summary>
        /// Input from the previous UpdateInput call, kept so a press counts only on the frame a key
        /// or button goes down.
        /// </summary>
        KeyboardState oldState;
        MouseState oldMouseState;
        /// <summary>
        /// Brick returned by a brick's update as finished this frame; Update removes it, scores it
        /// and then sets this back to null.
        /// </summary>
        Brick brickToDelete;
        /// <summary>
        /// Map deserialized by LoadNextLevel; its patternPath is overwritten there and used by
        /// DrawPattern as the background tile key.
        /// </summary>
        Map map;
        /// <summary>
        /// The player's Palette, created anew by LoadNextLevel; it stays null until a level has
        /// been loaded, which is why ChangeResolution checks it.
        /// </summary>
        Palette paletka;

        /// <summary>
        /// Starts at 3 and is restored to 3 by ResetGameSettings; a lost last ball lowers it, bonus
        /// marks raise it, and the paddle's collision call receives it by reference.
        /// </summary>
        int lives=3;

        /// <summary>
        /// -1 means no game has started; New game loads level 0 only while this is negative, and
        /// the HUD shows it plus one.
        /// </summary>
        public int currentLevel = -1;
        /// <summary>
        /// Count of bricks that are not hardOne still standing; LoadNextLevel sets it, each brick
        /// removal lowers it, and reaching 0 ends the level.
        /// </summary>
        public int levelEnd = 0;
        /// <summary>
        /// Set by the paddle's collision call when a triple-ball barrel is caught; the next Update
        /// splits every ball in three and clears it.
        /// </summary>
        bool tball;
        /// <summary>
        /// Set by the paddle's collision call; while true the paddle may move past the right wall,
        /// and passing x 630 skips to the next level.
        /// </summary>
        bool bonus=false;
        /// <summary>
        /// True while the bonus map (level 666) is being played, so clearing it reloads
        /// currentLevel instead of moving past it.
        /// </summary>
        bool playinBonusLevel=false;

        /// <summary>
        /// Flash flags set by the paddle's collision call and read by Draw, which plays a bloom
        /// ramp for each and clears them through ResetBloom.
        /// </summary>
        bool monsterBlur = false;
        bool barelBlur = false;

        /// <summary>
        /// Score banked at the end of each level; levelScore holds points of the level being played
        /// and the HUD shows their sum.
        /// </summary>
        long score = 0;
        long levelScore = 0;
        int tBallBalls = 0;

        /// <summary>
        /// Milliseconds gathered since the last laser pair from keyboard or mouse; a pair fires
        /// once one passes 400.
        /// </summary>
        int keyboardShootInterval = 0;
        int mouseShootInterval = 0;
        /// <summary>
        /// Milliseconds elapsed in the monster and barrel bloom flashes; ResetBloom sets both back
        /// to 0.
        /// </summary>
        int blurInterval = 0;
        int barelBlurInterval = 0;

        /// <summary>
        /// Allows one save per visit to the save menu; Enter clears it after writing and Escape
        /// sets it again.
        /// </summary>
        bool canSave = true;
        /// <summary>
        /// Frames since the bonus exit opened; Draw waits 20 frames before covering the wall gap
        /// with the mask image.
        /// </summary>
        int counter = 0;

        /// <summary>
        /// Score thresholds that each grant an extra life; Update moves to the next threshold and
        /// sets this to null once Next reports none left.
        /// </summary>
        BonusMarks currentBonusMark = new BonusMarks();

        /// <summary>
        /// With both delays at 0, a timer goes below 0 on any call with a positive elapsed time, so
        /// every such call emits particles.
        /// </summary>
        private const float TimeBetweenExplosions = 0;
        private const float TimeBetweenSmokePlumePuffs = 0;
        ParticleSample.SmokePlumeParticleSystem smoke;
        ParticleSample.ExplosionParticleSystem explosion;
        ParticleSample.ExplosionSmokeParticleSystem explosionSmoke;

        /// <summary>
        /// Countdown timers for the particle helpers; each is set back to its delay constant right
        /// after emitting.
        /// </summary>
        float timeTillExplosion = 0;
        float timeTillPuff = 0;

        /// <summary>
        /// Ten slot labels shown in the load and save menus; the exact text "N: ............."
        /// marks an empty slot and loading is refused on it.
        /// </summary>
        string[] gameSlots = new string[10];
        /// <summary>
        /// Ten entries of the form "score name", kept in the order of the high-score file; the text
        /// before the first space must parse as Int64.
        /// </summary>
        string[] highScores = new string[10];
        /// <summary>
        /// Eight letter cells of the name being typed, where "-" marks an empty cell that SaveScore
        /// leaves out.
        /// </summary>
        string[] playerName = new string[] {"-","-","-","-","-","-","-","-"};

        /// <summary>
        /// Distinct display modes at least 768 pixels high, gathered in the constructor and browsed
        /// with Left and Right in the options menu.
        /// </summary>
        List<Resolution> resolution = new List<Resolution>();


        private string[] menu;
        private string[] optionsMenu;
        private string[] pauseMenu;
        /// <summary>
        /// Resolution that is in force; it changes only when the options menu applies.
        /// </summary>
        private Resolution currentResolution;
        /// <summary>
        /// Highlighted row in each menu; each wraps from the last row to 0 and back.
        /// </summary>
        private int selectedMenuItem;
        private int selectedResolutionMenuItem;
        private int selectedOptionsItem;
        private int selectedPauseMenuItem;
        int selectedLoadGameMenuItem;
        int selectedSaveGameMenuItem;
        /// <summary>
        /// Index, 0 to 7, of the name cell being edited on the submit-score screen.
        /// </summary>
        private int currentLetter;
        /// <summary>
        /// Full-screen choice shown in the options; it is toggled straight away, and Escape copies
        /// it back from graphics.IsFullScreen.
        /// </summary>
        private bool fullScreen;

        /// <summary>
        /// Top-left of the playfield on screen, (width/2 - 323, height/2 - 380); at 1024x768 that
        /// is (189, 4). Every play object adds it to its position.
        /// </summary>
        private Offset offset;

        /// <summary>
        /// Text scale of the highlighted menu row, between 1.0 and 1.1, recomputed by
        /// CountPulsation on each menu frame.
        /// </summary>
        private float scale = 0;

        List<Brick> lowestRow = new List<Brick>();

        /// <summary>
        /// Current y of the sliding title, starting at 600 and moved up by Animate until it reaches
        /// 50 + offset.Y.
        /// </summary>
        float napisy = 600;
        /// <summary>
        /// True while the title still slides in; Animate sets it false and nothing here sets it
        /// back, so the slide plays once per run.
        /// </summary>
        bool animation = true;

        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        /// <summary>
        /// The "Default" audio category, whose volume is set to 0 or 1 to apply the sound setting.
        /// </summary>
        AudioCategory category;

        /// <summary>
        /// Points selectedResolutionMenuItem at the entry of the resolution list that matches
        /// currentResolution; if none matches, the index is left as it was.
        /// </summary>
        private void SetCurrentResolutionForMenu()
        {
            for (int i = 0; i<resolution.Count; i++)
            {
                if(currentResolution.Height==resolution[i].Height && currentResolution.Width==resolution[i].Width)
                {
                    selectedResolutionMenuItem = i;
                }
            }
        }

        /// <summary>
        /// Settings in force; tmpBloom and tmpSnd hold the values being edited in the options menu
        /// until Accept copies them over.
        /// </summary>
        private bool soundOn = true;

        private bool bloomOn = true;

        /// <summary>
        /// Left x of menu text, relative to offset.X.
        /// </summary>
        int strPos = 200;

        private bool tmpBloom = true;
        private bool tmpSnd = true;

        /// <summary>
        /// Seconds a glued ball has waited, shared by all balls; a glued ball is released once it
        /// passes 5, and the value is cleared on level changes.
        /// </summary>
        double lastReleaseTime = 0;
        /// <summary>
        /// Elapsed milliseconds of the last Draw call, used by Animate to move the title.
        /// </summary>
        int miliseconds = 0;
        int titleMaskShift = 0;
        /// <summary>
        /// Seconds since a brick was last removed, used to drop a helper barrel after 10 quiet
        /// seconds.
        /// </summary>
        float lastHitTime = 0;

        #region Constructor, Init & Load
        /// <summary>
        /// Sets up everything that needs no graphics device: working folder, content manager, bloom
        /// and particle components, save folder, menus, save slots, high scores and the resolution
        /// list.
        /// </summary>
        public Game1()
        {
            // Makes the executable's folder the current folder, so relative paths such as ./Maps,
            // ./Images and Content\\Audio resolve wherever the game is started from.
            Environment.CurrentDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);

            bloom = new BloomPostprocess.BloomComponent(this);

            // Same preset that ResetBloom restores, so the first frame matches the look after any
            // flash.
            bloom.Settings = new BloomPostprocess.BloomSettings("Subtle", 0.5f, 2f, 1f, 1f, 1f, 1f);

            this.smoke = new ParticleSample.SmokePlumeParticleSystem(this, 9);
            this.explosion = new ParticleSample.ExplosionParticleSystem(this, 1);
            this.explosionSmoke = new ParticleSample.ExplosionSmokeParticleSystem(this, 2);

            // The save folder is created if missing so FillGameSlots and the save menu can open
            // it.
            DirectoryInfo d = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+"/Torredor/Bricker/Saves");

            if (!d.Exists)
            {
                d.Create();
            }

            FileInfo[] files = d.GetFiles("*.sav");
            if (files.Length != 0)
            {
                this.menu = new string[] { "New game", "Load game", "Options", "High scores","Exit" };
            }
            else
            { 
                this.menu = new string[] { "New game", "Load game","Options","High scores", "Exit" }; 
            }
            this.pauseMenu = new string[] { "Resume", "Save game", "Load game", "Options", "High scores", "End game" };
            this.optionsMenu = new string[] { "Resolution: ", "Full screen: ", "Sound: ", "Bloom: ", "Accept" };

            // Placeholders must be written before FillGameSlots, so slots with no save file keep
            // the exact text the load menu treats as empty.
            for (int i = 0; i < 10; i++)
            {
                gameSlots[i] = (i+1)+": .............";
            }

            FillGameSlots();

            FillHighScores();

            // Adds each height and width pair at least 768 high once; whether a pair counts as
            // already listed depends on Resolution's Equals.
            DisplayModeCollection displayModes = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes;

            foreach(DisplayMode mode in displayModes)
            {
                if(!resolution.Contains(new Resolution(mode.Height,mode.Width)) && mode.Height >= 768)
                {
                    resolution.Add(new Resolution(mode.Height,mode.Width));
                }
            }

            // Added components get their own Update and Draw calls from base.Update and base.Draw,
            // after this class's own work for that frame.
            Components.Add(explosion);
            Components.Add(bloom);
            Components.Add(smoke);
            Components.Add(explosionSmoke);
            Components.Add(new FPSCounter(this));

        }

        /// <summary>
        /// Reads the settings file, or writes a default one, then applies the back buffer size,
        /// builds the audio objects and sets the volume, all before base.Initialize triggers
        /// LoadContent.
        /// </summary>
        protected override void Initialize()
        {
            sBatch = new SpriteBatch(graphics.GraphicsDevice);

            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+"/Torredor/Bricker/settings.set"))
            {
                try
                {
                    using FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/settings.set", FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);

                    fullScreen = br.ReadBoolean();
                    graphics.PreferredBackBufferHeight = br.ReadInt32();
                    graphics.PreferredBackBufferWidth = br.ReadInt32();
                    bloomOn = br.ReadBoolean();
                    soundOn = br.ReadBoolean();

                    tmpBloom = bloomOn;
                    tmpSnd = soundOn;

                    graphics.IsFullScreen = fullScreen;
                    currentResolution = new Resolution(graphics.PreferredBackBufferHeight, graphics.PreferredBackBufferWidth);
                    // Centres the playfield; for a 1280x1024 buffer this gives (640 - 323, 512 -
                    // 380) = (317, 132).
                    offset = new Offset((graphics.PreferredBackBufferWidth / 2) - 323, (graphics.PreferredBackBufferHeight / 2) - 380);

                    if (!bloomOn)
                    {
                        bloom.Visible = false;
                    }
                    else
                    {
                        bloom.Visible = true;
                    }

                    br.Close();
                    fs.Close();

                }
                catch(Exception e)
                {
                    // Any read error falls back to 1024x768 and leaves the file as it is.
                    graphics.PreferredBackBufferWidth = 1024;
                    graphics.PreferredBackBufferHeight = 768;
                    currentResolution = new Resolution(graphics.PreferredBackBufferHeight, graphics.PreferredBackBufferWidth);
                    offset = new Offset((graphics.PreferredBackBufferWidth / 2) - 323, (graphics.PreferredBackBufferHeight / 2) - 380);
                }

            }
            else
            {
                // First run: uses 1024x768 and writes a settings file in the same field order,
                // with bloom written as true; a failure to write is ignored.
                graphics.PreferredBackBufferWidth = 1024;
                graphics.PreferredBackBufferHeight = 768;
                currentResolution = new Resolution(graphics.PreferredBackBufferHeight, graphics.PreferredBackBufferWidth);
                offset = new Offset((graphics.PreferredBackBufferWidth / 2) - 323, (graphics.PreferredBackBufferHeight / 2) - 380);

                try
                {
                    FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/settings.set", FileMode.Create);
                    BinaryWriter bw = new BinaryWriter(fs);

                    bw.Write(fullScreen);
                    bw.Write(currentResolution.Height);
                    bw.Write(currentResolution.Width);
                    bw.Write(true);
                    bw.Write(soundOn);

                    bw.Close();
                    fs.Close();
                }
                catch(Exception e)
                {
                }
            }

            // Changes must be applied before the device is copied, so device refers to the
            // configured device.
            graphics.ApplyChanges();
            device = graphics.GraphicsDevice;

            // Audio project, wave bank and sound bank are opened from relative paths, which rely
            // on the working folder set in the constructor.
            audioEngine = new AudioEngine("Content\\Audio\\sounds.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");

            category = audioEngine.GetCategory("Default");

            if (!soundOn)
            {
                category.SetVolume(0f);
            }
            else
            {
                category.SetVolume(1f);
            }

            // Keeps the options menu on the resolution in force, which was just read from settings
            // or defaulted.
            SetCurrentResolutionForMenu();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            LoadGraphicsContent(true);
        }

        protected override void UnloadContent()
        {
            UnloadGraphicsContent(true);
        }

        /// <summary>
        /// The dictionary is cleared before LoadGraphics because adding a key that already exists
        /// throws; the map list is rebuilt in the same pass.
        /// </summary>
        void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                images.Clear();
                _font = content.Load<SpriteFont>("Images\\Font");

                GetMapList();

                LoadGraphics();
            }

        }

        /// <summary>
        /// Unloads every asset the shared content manager has loaded when the flag is true.
        /// </summary>
        void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent == true)
            {
                content.Unload();
            }
        }
        #endregion

        /// <summary>
        /// Reads input on every frame, even when the window is inactive, but runs the game
        /// simulation only in the Game state while the window is active.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            UpdateInput(gameTime);

            if (this.IsActive)
            {
                switch (gameState)
                {
                    case GameState.Game:
                        
                        // The audio engine is updated only during play, so cues started on other
                        // screens are processed once play resumes.
                        audioEngine.Update();

                        // Elapsed time is passed in seconds from whole milliseconds, so a 16.7 ms
                        // frame gives 16 / 1000 = 0.016.
                        paletka.Update(gameTime.ElapsedGameTime.Milliseconds / 1000d);

                        // Each brick updates itself and may return a brick to remove; if several
                        // do so in one frame, only the last is kept, so at most one brick goes per
                        // frame.
                        for (int i = 0; i < bricks.Count; i++)
                        {
                            Brick itBrickToDelete = bricks[i].Upadte(gameTime.ElapsedGameTime.Milliseconds / 1000d);
                            if (itBrickToDelete != null)
                            {
                                brickToDelete = itBrickToDelete;
                            }
                        }

                        // Removing a brick may drop a barrel and shows an explosion at its
                        // position, lowers levelEnd, scores 10 points and restarts the idle timer.
                        if (brickToDelete != null)
                        {
                            SpawnBarrels(brickToDelete.X, brickToDelete.Y);
                            UpdateExplosions((float)gameTime.ElapsedGameTime.TotalSeconds, (int)brickToDelete.X, (int)brickToDelete.Y);
                            bricks.Remove(brickToDelete);
                            brickToDelete = null;
                            
                            levelEnd--;
                            levelScore += 10;
                            lastHitTime = 0;
                        }
                        else if (lastHitTime > 10)
                        {
                            if (GetNumbersOfHittableBricks() < 4)
                            {
                                int t = rand.Next(0, 2);
                                Barel it;
                                if (t == 0)
                                {
                                    it = new Barel(rand.Next(250), 10, images["Barels\\tripleball"], BarelType.TripleBall, offset, soundBank);
                                }
                                else
                                {
                                    it = new Barel(rand.Next(250), 10, images["Barels\\laser"], BarelType.Laser, offset, soundBank);
                                }

                                barels.Add(it);
                                lastHitTime = 0;
                            }
                            else
                            {
                                lastHitTime = 0;
                            }

                        }
                        else
                        {
                            lastHitTime += gameTime.ElapsedGameTime.Milliseconds / 1000f;
                        }

                        // All breakable bricks are gone. After a bonus map the level number is not
                        // raised, because it was already raised when the bonus was entered.
                        if (levelEnd == 0)
                        {
                            if (playinBonusLevel == true)
                            {
                                playinBonusLevel = false;
                            }
                            else
                            {
                                currentLevel ++;
                            }

                            // The level's points are banked and effects, monsters, lasers, barrels
                            // and glue timers cleared before the next map is loaded.
                            score += levelScore;
                            levelScore = 0;
                            ResetBloom();
                            ClearMonstersLasersBarelsAndResetRealeseTime();

                            // LoadNextLevel returns false once the index passes the last map in
                            // mapList, which ends the game as won.
                            bool levelLoaded = LoadNextLevel(currentLevel);

                            if (levelLoaded)
                            {
                                gameState = GameState.LevelScreen;
                                soundBank.PlayCue("SND09");
                                bonus = false;
                            }
                            else
                            {
                                gameState = GameState.YouWonScreen;
                            }
                        }

                        SpawnMonsters();

                        // Triple ball: each ball that existed at the start gets two copies at its
                        // own playfield position, sharing its direction flags, slow state and glue
                        // state.
                        if (tball)
                        {
                            // The count is taken first so copies added in this loop are not split
                            // again.
                            int count = balls.Count;

                            for (int i = 0; i < count; i++)
                            {
                                // Ball positions are screen coordinates, so the offset is
                                // subtracted to give the playfield coordinates the constructor
                                // expects.
                                Ball copy1 = new Ball(balls[i].X - offset.X, balls[i].Y - offset.Y, images["Ball\\ball-shadow"],
                                    paletka,true,images["Ball\\ball"],offset,soundBank);
                                Ball copy2 = new Ball(balls[i].X - offset.X, balls[i].Y - offset.Y, images["Ball\\ball-shadow"],
                                    paletka,true,images["Ball\\ball"],offset,soundBank);

                                // Copies get fixed horizontal speeds (230 and 160) and vertical
                                // speeds from 250 up to 279 and 289, so they part from the
                                // original; for example RandomBetween(0, 30) of 12.7 gives 262.
                                copy1.velocity.X = 230;
                                copy1.velocity.Y = 250 + (int)Game1.RandomBetween(0, 30);
                                copy2.velocity.Y = 250 + (int)Game1.RandomBetween(0, 40);
                                copy2.velocity.X = 160;
                                copy1.right = copy2.right = balls[i].right;
                                copy1.left = copy2.left = balls[i].left;
                                copy1.up = copy2.up = balls[i].up;
                                copy1.down = copy2.down = balls[i].down;
                                copy1.slow = copy2.slow = balls[i].slow;
                                copy1.LastSlowTime = copy2.LastSlowTime = balls[i].LastSlowTime;
                                copy1.przyklejony = copy2.przyklejony = balls[i].przyklejony;

                                // Glued balls are released so the three do not stay on the paddle
                                // together.
                                if (balls[i].przyklejony)
                                {
                                    copy1.Release();
                                    copy2.Release();
                                    balls[i].Release();
                                }

                                balls.Add(copy1);
                                balls.Add(copy2);
                                // Clears the request and turns paddle glue off, so the split
                                // happens once and new balls do not stick.
                                tball = false;
                                paletka.glue = false;
                            }

                            tBallBalls = balls.Count;
                        }

                        // Collisions are checked before movement on each ball, so the ball reacts
                        // to where it was at the end of the last frame.
                        for (int i = 0; i < balls.Count; i++)
                        {
                            if (!balls[i].Gone)
                            {
                                balls[i].CheckForCollisions(ref bricks, paletka, ref monsters,ref levelScore);
                                balls[i].Update(gameTime.ElapsedGameTime.Milliseconds / 1000d, ref bricks);

                                // A glued ball leaves the paddle by itself after more than 5
                                // seconds; the shared timer then restarts for the next glued ball.
                                if (balls[i].przyklejony && lastReleaseTime > 5)
                                {
                                    balls[i].Release();
                                    lastReleaseTime = 0;
                                }
                                else if (balls[i].przyklejony && lastReleaseTime <= 5)
                                {
                                    lastReleaseTime += gameTime.ElapsedGameTime.Milliseconds / 1000d;
                                }
                            }
                        }

                        if (balls.Count > 0)
                        {
                            // Lost balls are removed so the empty-list test below can tell when
                            // the last one is gone.
                            balls.RemoveAll(RemoveGone);
                        }

                        // Last ball lost: costs a life and shows the life-lost screen, or, on the
                        // final life, banks levelScore and shows game over.
                        if (balls.Count == 0)
                        {
                            ResetBloom();
                            lives--;
                            if (lives > 0)
                            {
                                gameState = GameState.LifeLostScreen;
                                soundBank.PlayCue("SND16");
                            }
                            else
                            {
                                score += levelScore;
                                gameState = GameState.GameOverScreen;
                                soundBank.PlayCue("SND06");
                            }

                            // Prepares the next try: paddle back to x 300 inside the playfield and
                            // one new ball at (300, 635) made ready on the paddle.
                            tBallBalls = 0;
                            paletka.Reset();
                            balls.Clear();
                            paletka.X = 300+offset.X;
                            balls.Add(new Ball(300f, 635f, images["Ball\\ball-shadow"], paletka, false, images["Ball\\ball"], offset,soundBank));
                            balls[0].Prepare();

                            ClearMonstersLasersBarelsAndResetRealeseTime();
                        }
                        else
                        {
                            // Bonus exit: the paddle's right limit moves from 626 to 700; once its
                            // right edge passes x 630 the level number goes up and the BonusLevel
                            // screen is shown.
                            if (bonus)
                            {
                                paletka.rightBound = 700+offset.X;

                                if (paletka.X + paletka.Width > 630+offset.X)
                                {
                                    currentLevel++;

                                    score += levelScore;
                                    levelScore = 0;
                                    ResetBloom();
                                    ClearMonstersLasersBarelsAndResetRealeseTime();

                                    bool levelLoaded = LoadNextLevel(currentLevel);

                                    // The right limit goes back to 626 straight after loading, so
                                    // the wall is closed again for the next level.
                                    paletka.rightBound = 626+offset.X;
                                    bonus = false;
                                    counter = 0;

                                    // LoadNextLevel has already switched to LevelScreen; that is
                                    // replaced here by the bonus-level prompt, or by the won
                                    // screen if no map was left.
                                    if (levelLoaded)
                                    {
                                        gameState = GameState.BonusLevel;
                                    }
                                    else
                                    {
                                        gameState = GameState.YouWonScreen;
                                    }
                                }
                            }

                            // Lasers move, then test hits on monsters and bricks and add any
                            // points to levelScore.
                            for (int i = 0; i < laserBeams.Count; i++)
                            {
                                laserBeams[i].Upadate(gameTime.ElapsedGameTime.Milliseconds / 1000d);
                                laserBeams[i].CheckCollisions(monsters, bricks,ref levelScore);
                                
                            }
                            if (laserBeams.Count > 0)
                            {
                                laserBeams.RemoveAll(RemoveGone);
                            }



                            // Objects that went Gone on an earlier frame are removed here, before
                            // the update loops; one that goes Gone during this frame stays listed
                            // one more frame, which lets the loops below puff smoke where it ends.
                            if (barels.Count > 0)
                            {
                                barels.RemoveAll(RemoveGone);
                            }

                            if (monsters.Count > 0)
                            {
                                monsters.RemoveAll(RemoveGone);
                            }

                            for (int i = 0; i < monsters.Count; i++)
                            {
                                monsters[i].Upadate(gameTime.ElapsedGameTime.Milliseconds / 1000d, bricks);
                                if (monsters[i].Gone && !monsters[i].hit)
                                {
                                    // A monster that is gone without having been hit leaves smoke
                                    // at the playfield floor, y 670.
                                    UpdateSmokePlume((float)gameTime.ElapsedGameTime.TotalSeconds, (int)monsters[i].X, 670+offset.Y);

                                }
                            }
                            for (int i = 0; i < barels.Count; i++)
                            {
                                barels[i].Upadate(gameTime.ElapsedGameTime.Milliseconds / 1000d);
                                if (barels[i].Gone)
                                {
                                    UpdateSmokePlume((float)gameTime.ElapsedGameTime.TotalSeconds, (int)barels[i].X, 670+offset.Y);

                                }
                            }

                            // The paddle checks monsters, barrels and balls itself and reports
                            // results back through the reference arguments: lives, triple ball,
                            // points, bonus exit and the two flash flags.
                            paletka.CheckForCollisions(monsters, barels, balls, ref lives, ref tball, ref levelScore, ref bonus, ref monsterBlur, ref barelBlur);

                            // Uses the running total; passing the current mark grants one life and
                            // moves to the next mark, or stops checking for good when none is
                            // left.
                            if (currentBonusMark != null && (score + levelScore) > currentBonusMark.Current)
                            {
                                lives++;
                                if (!currentBonusMark.Next())
                                {
                                    currentBonusMark = null;
                                }
                            }
                        }
                        break;
                }
            }
            // Runs the added components, such as the particle systems and bloom.
            base.Update(gameTime);
        }

        /// <summary>
        /// Counts bricks whose hardOne flag is false, the same ones that LoadNextLevel counts into
        /// levelEnd.
        /// </summary>
        private int GetNumbersOfHittableBricks()
        {
            int i = 0;
            for (int j = 0; j < bricks.Count; j++)
            {
                if (!bricks[j].hardOne)
                {
                    i++;
                }
            }
            return i;
        }

        /// <summary>
        /// Collects bricks with no other brick of the same x lower on screen whose box a vertical
        /// ray from the brick's top centre hits; each brick is tested against every other, so the
        /// cost grows with the square of the brick count.
        /// </summary>
        private List<Brick> GetLowestRow()
        {
            List<Brick> _bricks = new List<Brick>();

            foreach (Brick it in bricks)
            {
                bool free = false;

                Vector2 pt1 = new Vector2(it.X + it.Width / 2, it.Y + it.Height);
                Vector2 pt2 = new Vector2(it.X + it.Width / 2, it.Y);

                Vector2.Normalize(pt1 - pt2);
                Ray ray = new Ray(new Vector3(it.X + it.Width / 2, it.Y, 0), Vector3.Up);

                foreach (Brick br in bricks)
                {
                    if (it.X == br.X && !it.Equals(br) && br.Y > it.Y + it.Height)
                    {
                        float? r = ray.Intersects(br.bBox);
                        if (r != null)
                        {
                            free = true;
                            break;
                        }
                    }
                }
                if (!free)
                {
                    _bricks.Add(it);
                    free = true;
                }
            }
            return _bricks;
        }

        /// <summary>
        /// Turns keyboard and mouse input into screen changes and in-game actions; most checks fire
        /// only on the frame a key goes down, compared with oldState and oldMouseState.
        /// </summary>
        private void UpdateInput(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // State is read once here and stored at the end, so each press is seen exactly once
            // across frames.
            KeyboardState state = Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();

            switch (gameState)
            {
                // Enter, Space or a fresh left click leaves the splash screen for the main menu.
                case GameState.SplashScreen:

                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        gameState = GameState.MenuScreen;
                    }
                    if (state.IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                    {
                        gameState = GameState.MenuScreen;
                    }
                    if (mouseState.LeftButton == ButtonState.Pressed && oldMouseState.LeftButton == ButtonState.Released)
                    {
                        gameState = GameState.MenuScreen;
                    }
                    break;

                case GameState.MenuScreen:
                    // Recorded on each menu frame so submenus opened from here return here on
                    // Escape.
                    lastGameState = GameState.MenuScreen;

                    if (state.IsKeyDown(Keys.Up) && !oldState.IsKeyDown(Keys.Up))
                    {
                        selectedMenuItem--;
                        if (selectedMenuItem < 0)
                        {
                            selectedMenuItem = menu.Length - 1;
                        }
                    }
                    if (state.IsKeyDown(Keys.Down) && !oldState.IsKeyDown(Keys.Down))
                    {
                        selectedMenuItem++;
                        if (selectedMenuItem > menu.Length - 1)
                        {
                            selectedMenuItem = 0;
                        }
                    }
                    // Entries are told apart by their text; any entry not named here, which is
                    // "New game", starts play.
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        if (menu[selectedMenuItem] == "Exit")
                        {
                            Exit();
                        }
                        else if (menu[selectedMenuItem] == "Continue")
                        { 
                        }
                        else if (menu[selectedMenuItem] == "Options")
                        {
                            gameState = GameState.ResolutionMenu;
                        }
                        else if (menu[selectedMenuItem] == "Load game")
                        {
                            gameState = GameState.LoadGameMenu;
                        }
                        else if (menu[selectedMenuItem] == "High scores")
                        {
                            gameState = GameState.HighScores;
                        }
                        else
                        {
                            // Loads level 0 only when no game is in progress; otherwise play
                            // resumes on the loaded level. LoadNextLevel switches to LevelScreen,
                            // but that is overwritten by Game just after.
                            if (currentLevel < 0)
                            {
                                LoadNextLevel(0);
                                currentLevel = 0;
                            }
                            gameState = GameState.Game;
                        }
                    }
                    break;

                case GameState.LoadGameMenu:
                    if (state.IsKeyDown(Keys.Up) && !oldState.IsKeyDown(Keys.Up))
                    {
                        selectedLoadGameMenuItem--;
                        if (selectedLoadGameMenuItem < 0)
                        {
                            selectedLoadGameMenuItem = gameSlots.Length - 1;
                        }
                    }
                    if (state.IsKeyDown(Keys.Down) && !oldState.IsKeyDown(Keys.Down))
                    {
                        selectedLoadGameMenuItem++;
                        if (selectedLoadGameMenuItem > gameSlots.Length - 1)
                        {
                            selectedLoadGameMenuItem = 0;
                        }
                    }

                    if (state.IsKeyDown(Keys.Escape) && !oldState.IsKeyDown(Keys.Escape))
                    {
                        gameState = lastGameState;
                    }

                    // Enter is ignored on a slot still showing its placeholder, whose text must
                    // match the label written in the constructor exactly.
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter) && gameSlots[selectedLoadGameMenuItem] != ((selectedLoadGameMenuItem + 1) + ": ............."))
                    {
                        // Reads level (Int32), score (Int64) and lives (Int32) in the order the
                        // save menu wrote them; the saved time string after them is not needed
                        // here.
                        FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/Saves/" + selectedLoadGameMenuItem + ".sav", FileMode.Open);
                        BinaryReader br = new BinaryReader(fs);

                        currentLevel = br.ReadInt32();
                        playinBonusLevel = false;
                        score = br.ReadInt64();
                        lives = br.ReadInt32();

                        br.Close();
                        fs.Close();

                        // Level points start from zero and leftover objects are cleared;
                        // LoadNextLevel then rebuilds the saved level and switches to its level
                        // screen.
                        levelScore = 0;
                        ClearMonstersLasersBarelsAndResetRealeseTime();
                        LoadNextLevel(currentLevel);
                    }
                    break;

                // Same wrapping navigation as the load menu; the highlighted slot is the file
                // number used for writing.
                case GameState.SaveGameMenu:
                    if (state.IsKeyDown(Keys.Up) && !oldState.IsKeyDown(Keys.Up))
                    {
                        selectedSaveGameMenuItem--;
                        if (selectedSaveGameMenuItem < 0)
                        {
                            selectedSaveGameMenuItem = gameSlots.Length - 1;
                        }
                    }
                    if (state.IsKeyDown(Keys.Down) && !oldState.IsKeyDown(Keys.Down))
                    {
                        selectedSaveGameMenuItem++;
                        if (selectedSaveGameMenuItem > gameSlots.Length - 1)
                        {
                            selectedSaveGameMenuItem = 0;
                        }
                    }

                    if (state.IsKeyDown(Keys.Escape) && !oldState.IsKeyDown(Keys.Escape))
                    {
                        gameState = lastGameState;
                        canSave = true;
                    }

                    // Writes level, score, lives and a time string to "<index>.sav", replacing any
                    // earlier save in that slot, then blocks further saves until Escape.
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter) && canSave == true)
                    {
                        FileStream fs = new FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/Saves/" + selectedSaveGameMenuItem + ".sav", FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fs);

                        bw.Write(currentLevel);
                        bw.Write(score);
                        bw.Write(lives);

                        string time = DateTime.Now.ToString();

                        bw.Write(time);

                        bw.Close();
                        fs.Close();

                        // The new label starts with the slot number and a space, not the
                        // placeholder text, so the load menu accepts this slot.
                        gameSlots[selectedSaveGameMenuItem]=(selectedSaveGameMenuItem + 1) + " "+ time;

                        canSave = false;
                    }
                    break;

                case GameState.PauseMenu:
                    // Bloom is reset on every paused frame so a flash cut off by pausing does not
                    // stay on the menu.
                    ResetBloom();

                    lastGameState = GameState.PauseMenu;

                    if (state.IsKeyDown(Keys.Up) && !oldState.IsKeyDown(Keys.Up))
                    {
                        selectedPauseMenuItem--;
                        if (selectedPauseMenuItem < 0)
                        {
                            selectedPauseMenuItem = pauseMenu.Length - 1;
                        }
                    }
                    if (state.IsKeyDown(Keys.Down) && !oldState.IsKeyDown(Keys.Down))
                    {
                        selectedPauseMenuItem++;
                        if (selectedPauseMenuItem > pauseMenu.Length - 1)
                        {
                            selectedPauseMenuItem = 0;
                        }
                    }
                    // Each entry is tested separately; the texts differ, so at most one branch
                    // acts. End game goes through ResetGameSettings, which returns to the main
                    // menu.
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        if (pauseMenu[selectedPauseMenuItem] == "Resume")
                        {
                            gameState = GameState.Game;
                        }
                        if (pauseMenu[selectedPauseMenuItem] == "End game")
                        {
                            ResetGameSettings();
                        }
                        if (pauseMenu[selectedPauseMenuItem] == "Options")
                        {
                            gameState = GameState.ResolutionMenu;
                        }
                        if (pauseMenu[selectedPauseMenuItem] == "Save game")
                        {
                            gameState = GameState.SaveGameMenu;
                        }
                        if (pauseMenu[selectedPauseMenuItem] == "Load game")
                        {
                            gameState = GameState.LoadGameMenu;
                        }
                        if (pauseMenu[selectedPauseMenuItem] == "High scores")
                        {
                            gameState = GameState.HighScores;
                        }
                    }
                    break;

                // Options: Up and Down pick a row; Left and Right change the value on that row.
                // Sound and bloom change only the tmp copies until Accept.
                case GameState.ResolutionMenu:
                    if (state.IsKeyDown(Keys.Up) && !oldState.IsKeyDown(Keys.Up))
                    {
                        selectedOptionsItem--;
                        if (selectedOptionsItem < 0)
                        {
                            selectedOptionsItem = optionsMenu.Length - 1;
                        }
                    }
                    if (state.IsKeyDown(Keys.Down) && !oldState.IsKeyDown(Keys.Down))
                    {
                        selectedOptionsItem++;
                        if (selectedOptionsItem > optionsMenu.Length - 1)
                        {
                            selectedOptionsItem = 0;
                        }
                    }

                    // Left and Right browse the resolution list with wrap-around; nothing changes
                    // on screen until Accept.
                    if (optionsMenu[selectedOptionsItem].StartsWith("Resolution"))
                    {
                        if (state.IsKeyDown(Keys.Left) && !oldState.IsKeyDown(Keys.Left))
                        {
                            selectedResolutionMenuItem--;
                            if (selectedResolutionMenuItem < 0)
                            {
                                selectedResolutionMenuItem = resolution.Count - 1;
                            }
                        }
                        if (state.IsKeyDown(Keys.Right) && !oldState.IsKeyDown(Keys.Right))
                        {
                            selectedResolutionMenuItem++;
                            if (selectedResolutionMenuItem > resolution.Count - 1)
                            {
                                selectedResolutionMenuItem = 0;
                            }
                        }
                    }
                    // Both arrows flip the flag, so either direction toggles it.
                    if (optionsMenu[selectedOptionsItem].StartsWith("Full screen: "))
                    {
                        if (state.IsKeyDown(Keys.Left) && !oldState.IsKeyDown(Keys.Left))
                        {
                            fullScreen = !fullScreen;
                        }
                        if (state.IsKeyDown(Keys.Right) && !oldState.IsKeyDown(Keys.Right))
                        {
                            fullScreen = !fullScreen;
                        }
                    }

                    if (optionsMenu[selectedOptionsItem].StartsWith("Sound: "))
                    {
                        if (state.IsKeyDown(Keys.Left) && !oldState.IsKeyDown(Keys.Left))
                        {
                            tmpSnd = !tmpSnd;
                        }
                        if (state.IsKeyDown(Keys.Right) && !oldState.IsKeyDown(Keys.Right))
                        {
                            tmpSnd = !tmpSnd;
                        }
                    }

                    if (optionsMenu[selectedOptionsItem].StartsWith("Bloom: "))
                    {
                        if (state.IsKeyDown(Keys.Left) && !oldState.IsKeyDown(Keys.Left))
                        {
                            tmpBloom = !tmpBloom;
                        }
                        if (state.IsKeyDown(Keys.Right) && !oldState.IsKeyDown(Keys.Right))
                        {
                            tmpBloom = !tmpBloom;
                        }
                    }

                    // Accept applies everything: buffer size, new offset with objects moved to it,
                    // full screen, bloom and volume; it writes the settings file and returns to
                    // the screen that opened the menu.
                    if (optionsMenu[selectedOptionsItem].StartsWith("Accept"))
                    {

                        if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                        {
                            currentResolution = resolution[selectedResolutionMenuItem];
                            graphics.PreferredBackBufferHeight = currentResolution.Height;
                            graphics.PreferredBackBufferWidth = currentResolution.Width;

                            // The previous offset is kept so ChangeResolution can take it away
                            // from each object before adding the new one.
                            Offset old = new Offset(offset.X, offset.Y);
                            offset = new Offset((graphics.PreferredBackBufferWidth / 2) - 323, (graphics.PreferredBackBufferHeight / 2) - 380);

                            ChangeResolution(old, offset);

                            graphics.IsFullScreen = fullScreen;
                            bloomOn = tmpBloom;
                            soundOn = tmpSnd;

                            bloom.Visible = bloomOn;

                            if(!soundOn)
                            {
                                category.SetVolume(0f);
                            }
                            else
                            {
                                category.SetVolume(1f);
                            }

                            try
                            {
                                // Written in the order Initialize reads; a failure to write is
                                // ignored and the new settings still apply for this run.
                                FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/settings.set", FileMode.Create);
                                BinaryWriter bw = new BinaryWriter(fs);

                                bw.Write(fullScreen);
                                bw.Write(currentResolution.Height);
                                bw.Write(currentResolution.Width);
                                bw.Write(bloomOn);
                                bw.Write(soundOn);

                                bw.Close();
                                fs.Close();
                            }
                            catch (Exception e)
                            {
                            }

                            // Applies the new mode, returns to the opening screen and makes the
                            // main menu the next Escape target.
                            device.Reset();
                            graphics.ApplyChanges();
                            gameState = lastGameState;
                            lastGameState = GameState.MenuScreen;
                        }
                    }

                    // Escape leaves without applying: the edited copies and the full-screen flag
                    // go back to the values in force, and the resolution row is pointed at the
                    // current size again.
                    if (state.IsKeyDown(Keys.Escape) && !oldState.IsKeyDown(Keys.Escape))
                    {
                        gameState = lastGameState;
                        tmpBloom = bloomOn;
                        tmpSnd = soundOn;
                        fullScreen = graphics.IsFullScreen;
                        SetCurrentResolutionForMenu();
                    }
                    
                    break;

                case GameState.HighScores:
                    if (state.IsKeyDown(Keys.Escape) && !oldState.IsKeyDown(Keys.Escape))
                    {
                        gameState = lastGameState;
                    }
                    break;

                // Enter, Space or a fresh left click starts the level shown.
                case GameState.LevelScreen:

                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        gameState = GameState.Game;
                    }
                    if (state.IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                    {
                        gameState = GameState.Game;
                    }
                    if (mouseState.LeftButton == ButtonState.Pressed && oldMouseState.LeftButton == ButtonState.Released)
                    {
                        gameState = GameState.Game;
                    }

                    break;

                case GameState.LifeLostScreen:
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        gameState = GameState.Game;
                    }
                    if (state.IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                    {
                        gameState = GameState.Game;
                    }
                    if (mouseState.LeftButton == ButtonState.Pressed && oldMouseState.LeftButton == ButtonState.Released)
                    {
                        gameState = GameState.Game;
                    }

                    break;

                // Enter goes to name entry only if the score beats at least one stored score;
                // otherwise the game resets to the main menu.
                case GameState.GameOverScreen:

                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        if (CheckIfScoreIsRelevant())
                        {
                            gameState = GameState.SubmitScoreScreen;
                            
                        }
                        else
                        {
                            ResetGameSettings();
                        }
                    }

                    break;

                case GameState.SubmitScoreScreen:
                    // Any letter key going down this frame replaces the current cell with its key
                    // name; for example Keys.K writes "K". Other keys are ignored here.
                    Keys[] keys = state.GetPressedKeys();

                    foreach (Keys key in keys)
                    {
                        if (state.IsKeyDown(key) && !oldState.IsKeyDown(key) && key >= Keys.A && key <= Keys.Z)
                        {
                            playerName[currentLetter] = key.ToString();
                        }
                    }
                    // Right moves on only from a filled cell, wrapping from cell 7 to 0.
                    if (state.IsKeyDown(Keys.Right) && !oldState.IsKeyDown(Keys.Right) && playerName[currentLetter] != "-")
                    {
                        if (currentLetter < 7)
                        {
                            currentLetter++;
                        }
                        else
                        {
                            currentLetter = 0;
                        }
                    }
                    // Left moves back only onto a filled cell; from cell 0 it jumps to cell 7, but
                    // only when cell 1 is filled.
                    if (state.IsKeyDown(Keys.Left) && !oldState.IsKeyDown(Keys.Left))
                    {
                        if (currentLetter > 0)
                        {
                            if (playerName[currentLetter - 1] != "-")
                            {
                                currentLetter--;
                            }
                        }
                        else
                        {
                            if (playerName[(currentLetter + 1)] != "-")
                            {
                                currentLetter = 7;
                            }
                        }
                    }
                    // Escape empties the current cell, which SaveScore then leaves out of the
                    // name.
                    if (state.IsKeyDown(Keys.Escape) && !oldState.IsKeyDown(Keys.Escape))
                    {
                        playerName[currentLetter] = "-";
                    }
                    // Enter stores the name and score and resets to the main menu.
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        SaveScore(playerName, score);
                        ResetGameSettings();
                        gameState = GameState.MenuScreen;
                    }
                    // Space writes a blank, which counts as a filled cell and is kept in the name.
                    if (state.IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                    {
                        playerName[currentLetter] = " ";
                    }
                    break;

                case GameState.YouWonScreen:
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        if (CheckIfScoreIsRelevant())
                        {
                            gameState = GameState.SubmitScoreScreen;
                            
                        }
                        else
                        {
                            ResetGameSettings();
                        }
                    }
                    break;

                // Enter closes the exit, clears objects, loads the bonus map through the 666 index
                // and marks the bonus as being played, so clearing it returns to currentLevel.
                case GameState.BonusLevel:
                    if (state.IsKeyDown(Keys.Enter) && !oldState.IsKeyDown(Keys.Enter))
                    {
                        paletka.rightBound = 626 +offset.X;
                        bonus = false;
                        counter = 0;
                        ClearMonstersLasersBarelsAndResetRealeseTime();
                        LoadNextLevel(666);
                        gameState = GameState.Game;

                        playinBonusLevel = true;
                    }
                    break;

                case GameState.Game:

                    // Escape pauses; play resumes only from the pause menu.
                    if (state.IsKeyDown(Keys.Escape) && !oldState.IsKeyDown(Keys.Escape))
                    {
                        gameState = GameState.PauseMenu;
                    }

                    if (this.IsActive)
                    {
                        // While the left button is held with the laser active, a pair of beams
                        // fires at most once per 400 ms of held time, from paddle x + 5 and x +
                        // 88.
                        if (mouseState.LeftButton == ButtonState.Pressed && paletka.laser == true)
                        {
                            if (mouseShootInterval > 400)
                            {
                                laserBeams.Add(new Laser(paletka.X + 5, paletka.Y, images["explosion\\laser"], offset, soundBank));
                                laserBeams.Add(new Laser(paletka.X + 88, paletka.Y, images["explosion\\laser"], offset, soundBank));
                                mouseShootInterval = 0;
                                soundBank.PlayCue("laser");
                            }
                            else
                            {
                                mouseShootInterval += gameTime.ElapsedGameTime.Milliseconds;
                            }
                        }
                        else if (mouseState.LeftButton == ButtonState.Released)
                        {
                            // Releasing the button sets the interval past 400 so the next press
                            // fires at once.
                            mouseShootInterval = 401;
                        }

                        // Any held left button releases glued balls.
                        if (mouseState.LeftButton == ButtonState.Pressed && this.IsActive)
                        {
                            foreach (Ball it in balls)
                            {
                                if (it.przyklejony)
                                {
                                    it.Release();
                                }
                            }
                        }

                        // Control keys fire lasers on the same 400 ms rule, with their own
                        // interval counter.
                        if ((state.IsKeyDown(Keys.LeftControl) || state.IsKeyDown(Keys.RightControl)))
                        {
                            if (paletka.laser == true)
                            {
                                if (keyboardShootInterval > 400)
                                {
                                    laserBeams.Add(new Laser(paletka.X + 5, paletka.Y, images["explosion\\laser"], offset, soundBank));
                                    laserBeams.Add(new Laser(paletka.X + 88, paletka.Y, images["explosion\\laser"], offset, soundBank));
                                    keyboardShootInterval = 0;
                                    soundBank.PlayCue("laser");
                                }
                                else
                                {
                                    keyboardShootInterval += gameTime.ElapsedGameTime.Milliseconds;
                                }
                            }
                        }
                        else if (state.IsKeyUp(Keys.LeftControl) || (state.IsKeyDown(Keys.RightControl)))
                        {
                            keyboardShootInterval = 401;
                        }

                        // Space releases glued balls on the press frame only.
                        if (state.IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                        {
                            foreach (Ball it in balls)
                            {
                                if (it.przyklejony)
                                {
                                    it.Release();
                                }
                            }
                        }

                        // Arrow keys move the paddle by time, so speed does not depend on frame
                        // rate; Left wins when both are held.
                        if (state.IsKeyDown(Keys.Left))
                        {
                            paletka.Move(true, gameTime.ElapsedGameTime.Milliseconds / 1000f);
                        }
                        else
                            if (state.IsKeyDown(Keys.Right))
                            {
                                paletka.Move(false, gameTime.ElapsedGameTime.Milliseconds / 1000f);
                            }


                        // Mouse motion places the paddle by the cursor's x, and only on frames
                        // where x changed, so keyboard control is not overridden by a still mouse.
                        if (mouseState.X != oldMouseState.X)
                        {
                            paletka.Move(mouseState.X);
                        }
                    }
                    break;
            }

            oldState = state;
            oldMouseState = mouseState;
        }

        /// <summary>
        /// Moves every brick, ball, barrel, monster and the paddle from the old offset to the new
        /// one, keeping their playfield positions, and sets their movement limits again from the
        /// new offset.
        /// </summary>
        private void ChangeResolution(Offset old, Offset offset)
        {
            foreach (Brick it in bricks)
            {
                it.X -= old.X;
                it.Y -= old.Y;
                it.offset = offset;
                it.X += offset.X;
                it.Y += offset.Y;
                // Brick collisions use bBox, so the box must be rebuilt from the moved position.
                it.bBox = new BoundingBox(new Vector3(it.X, it.Y, 0), new Vector3(it.X + it.Width, it.Y + it.Height, 0));
            }
            foreach (Ball it in balls)
            {
                it.X -= old.X;
                it.Y -= old.Y;
                it.offset = offset;
                it.X += offset.X;
                it.Y += offset.Y;

                // Ball limits inside the playfield: x 20 to 610, y 20 to 660, plus the offset.
                it.leftBound = 20 +offset.X;
                it.rightBound = 610+offset.X;
                it.upperBound = 20+offset.Y;
                it.lowerBound = 660 +offset.Y;
                
            }

            foreach (Barel it in barels)
            {
                it.X -= old.X;
                it.Y -= old.Y;
                it.offset = offset;
                it.X += offset.X;
                it.Y += offset.Y;
            }

            foreach (Monster it in monsters)
            {
                it.X -= old.X;
                it.Y -= old.Y;
                it.offset = offset;
                it.X += offset.X;
                it.Y += offset.Y;
                
                // Monster walking limits, x 20 to 580 inside the playfield.
                it.rbound = 580+offset.X;
                it.lbound = 20+offset.X;
                
            }

            if (paletka != null)
            {
                paletka.X -= old.X;
                paletka.Y -= old.Y;
                paletka.offset = offset;
                paletka.X += offset.X;
                paletka.Y += offset.Y;
                // Paddle limits x 20 to 626; this also closes a bonus exit that was open.
                paletka.leftBound = 20+offset.X;
                paletka.rightBound = 626+offset.X;
            }
        }

        /// <summary>
        /// Inserts the score into the ten-entry table and rewrites the high-score file; the entry
        /// at the bottom is pushed out.
        /// </summary>
        private void SaveScore(string[] playerName, long score)
        {
            int position = 0;
            List<long> scores = new List<long>();
            // Takes the numeric part of each entry, adds the new score and sorts all eleven
            // ascending.
            for (int i = 0; i < 10; i++)
            {
                string[] score_name = highScores[i].Split(' ');
                scores.Add(Convert.ToInt64(score_name[0]));
            }
            scores.Add(score);
            scores.Sort();

            // The first match among the lowest ten gives position = 10 - index. With stored scores
            // 1000, 900 down to 100 and a new 550, the sorted list has 550 at index 5, so position
            // is 5 and it goes between 600 and 500. If the new score is above all ten it sits at
            // index 10, no match is found and position stays 0, the top.
            for (int i = 0; i < 10; i++)
            {
                if (scores[i] == score)
                {
                    position = 10 - i;
                    break;
                }
            }
            FileStream fs = System.IO.File.Open(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/highscores.dat", FileMode.Open);
            BinaryReader br = new BinaryReader(fs);

            string name = "";

            // The name is the typed cells with "-" cells left out, so "A","B","-",... gives "AB".
            foreach (string it in playerName)
            {
                if (it != "-")
                    name += it;
            }

            // Walks the ten stored strings; at the chosen position lower entries shift down one
            // and the new "score name" text goes in.
            for (int i = 0; i < 10; i++)
            {
                br.ReadString();
                if (i == position)
                {
                    for (int j = 9; j > i; j--)
                    {
                        highScores[j] = highScores[j - 1];
                    }
                    highScores[i] = score + " " + name;
                }
            }
            br.Close();
            fs.Close();

            // The file is recreated and all ten entries written in table order, the same layout
            // FillHighScores reads.
            fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/highscores.dat", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);

            for (int i = 0; i < 10; i++)
            {
                bw.Write(highScores[i]);
            }
            bw.Close();
            fs.Close();
        }

        /// <summary>
        /// True when the current score is greater than any stored score; with the default table of
        /// zeros, any positive score counts.
        /// </summary>
        private bool CheckIfScoreIsRelevant()
        {
            foreach (string it in highScores)
            {
                string[] score_name = it.Split(' ');

                if ((Convert.ToInt64(score_name[0])) < score)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads ten strings from the high-score file, or, when the file is missing, creates it
        /// with ten "0 ........" entries, so the table always has ten parsable entries.
        /// </summary>
        private void FillHighScores()
        {
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/highscores.dat"))
            {
                FileStream fs1 = System.IO.File.Open(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/highscores.dat", FileMode.Open);
                BinaryReader br = new BinaryReader(fs1);

                for (int i = 0; i < 10; i++)
                {
                    string text = br.ReadString();
                    highScores[i] = text;
                }

                br.Close();
                fs1.Close();
            }
            else
            {
                FileStream fs = File.Create(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/highscores.dat");

                BinaryWriter bw = new BinaryWriter(fs);

                for (int i = 0; i < 10; i++)
                {
                    bw.Write("0 ........");
                    highScores[i] = "0 ........";
                }

                bw.Close();
                fs.Close();
            }

        }

        /// <summary>
        /// Ends the current game: back to the main menu with level -1, 3 lives, zero score, no
        /// monsters or barrels, a reset paddle and one ball ready.
        /// </summary>
        private void ResetGameSettings()
        {
            gameState = GameState.MenuScreen;
            currentLevel = -1;
            playinBonusLevel = false;
            bonus = false;
            score = 0;
            lives = 3;
            levelScore = 0;
            lastReleaseTime = 0;

            monsters.Clear();
            barels.Clear();

            paletka.Reset();

            Ball ball = new Ball(300f, 600f, images["Ball\\ball-shadow"], paletka, false, images["Ball\\ball"], offset,null);
            ball.Prepare();
            balls.Clear();
            balls.Add(ball);
        }

        /// <summary>
        /// Maps a uniform value in [0, 1) onto [min, max); RandomBetween(0, 30) gives values from 0
        /// up to but not including 30.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Adds one smoke puff at the given point once the countdown drops below 0. With the delay
        /// at 0 and dt 0.016, the timer goes 0 to -0.016, a puff is made and it is set back to 0; a
        /// call with dt 0 makes no puff.
        /// </summary>
        private void UpdateSmokePlume(float dt, int x, int y)
        {
            timeTillPuff -= dt;
            if (timeTillPuff < 0)
            {
                Vector2 vec = new Vector2();
                vec.X = x;
                vec.Y = y;
                this.smoke.AddParticles(vec);
                this.timeTillPuff = TimeBetweenSmokePlumePuffs;
            }
        }
        /// <summary>
        /// Same countdown as the smoke helper, but each trigger adds both explosion and smoke
        /// particles at the point.
        /// </summary>
        private void UpdateExplosions(float dt, int x, int y)
        {
            timeTillExplosion -= dt;
            if (timeTillExplosion < 0)
            {
                Vector2 vec = new Vector2();
                vec.X = x;
                vec.Y = y;
                this.explosion.AddParticles(vec);
                this.smoke.AddParticles(vec);

                this.timeTillExplosion = TimeBetweenExplosions;
            }
        }


        /// <summary>
        /// Draws one frame in a single immediate-mode batch: menus and message screens through
        /// ShowScreen, or the playfield in the Game state; the batch is ended before base.Draw so
        /// components such as bloom run after it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Kept for Animate, which runs later inside ShowScreen during this same Draw.
            miliseconds = gameTime.ElapsedGameTime.Milliseconds;
            graphics.GraphicsDevice.Clear(Color.Black);

            // Immediate mode draws each sprite in call order, so later draws in the Game case are
            // layered over earlier ones.
            sBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            switch (gameState)
            {
                
                case GameState.SplashScreen:
                    // Menu screens get the pulsing highlight scale; message screens such as
                    // LevelScreen do not call this.
                    CountPulsation(gameTime);
                    ShowScreen(GameState.SplashScreen);
                    break;
                case GameState.MenuScreen:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.MenuScreen);
                    break;
                case GameState.LoadGameMenu:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.LoadGameMenu);
                    break;
                case GameState.SaveGameMenu:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.SaveGameMenu);
                    break;
                case GameState.PauseMenu:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.PauseMenu);
                    break;
                case GameState.HighScores:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.HighScores);
                    break;
                case GameState.SubmitScoreScreen:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.SubmitScoreScreen);
                    break;
                case GameState.ResolutionMenu:
                    CountPulsation(gameTime);
                    ShowScreen(GameState.ResolutionMenu);
                    break;
                case GameState.LevelScreen:
                    ShowScreen(GameState.LevelScreen);
                    break;
                case GameState.LifeLostScreen:
                    ShowScreen(GameState.LifeLostScreen);
                    break;
                case GameState.GameOverScreen:
                    ShowScreen(GameState.GameOverScreen);
                    break;
                case GameState.YouWonScreen:
                    ShowScreen(GameState.YouWonScreen);
                    break;
                case GameState.BonusLevel:
                    ShowScreen(GameState.BonusLevel);
                    break;
                // Layer order: background tiles, ball shadows, paddle, bricks, balls, border
                // frame, bonus-exit mask, lasers, barrels, monsters, then the HUD.
                case GameState.Game:
                    DrawPattern(sBatch);
                    for (int i = 0; i < balls.Count; i++)
                    {
                        if (!balls[i].Gone)
                        {
                            // Shadows sit 7 pixels right and down from each ball and are drawn
                            // before bricks and balls so both cover them.
                            sBatch.Draw(images["Ball\\ball-shadow"], new Vector2(balls[i].X+7, balls[i].Y+7), new Rectangle(0,0,15,15) ,Color.White);
                        }
                    }

                    paletka.Draw(sBatch);

                    for (int i = 0; i < bricks.Count; i++)
                    {
                        bricks[i].Draw(sBatch);
                    }

                    for (int i = 0; i < balls.Count; i++)
                    {
                        balls[i].Draw(sBatch);
                    }

                    sBatch.Draw(images["Border\\border"], new Vector2(offset.X, offset.Y),new Rectangle(0,0,647,714), Color.White);

                    // After the exit opens, counts 20 frames and then draws the mask image over
                    // the wall gap at (626, 620), 19 by 70 pixels.
                    if (bonus)
                    {
                        if (counter < 20)
                        {
                            counter++;
                        }
                        else
                        {
                            
                            sBatch.Draw(images["paterns\\maska"], new Rectangle(626+offset.X, 620+offset.Y, 19, 70), new Rectangle(0, 0, 19, 70), Color.White);
                        }
                    }

                    for (int i = 0; i < laserBeams.Count; i++)
                    {
                        laserBeams[i].Draw(sBatch);
                    }
                    for (int i = 0; i < barels.Count; i++)
                    {
                        barels[i].Draw(sBatch);
                    }
                    for (int i = 0; i < monsters.Count; i++)
                    {
                        monsters[i].Draw(sBatch);
                    }
                    // Monster flash: bloom blur rises by blurInterval / 100 over the first 500 ms,
                    // with 0.5 used at the very start, then falls as 10 - blurInterval / 100 until
                    // 1000 ms; at 300 ms and at 700 ms the blur is 3. After that ResetBloom ends
                    // it.
                    if (blurInterval < 500 && monsterBlur == true)
                    {
                        bloom.Visible = true;
                        float temp = blurInterval / 100f;

                        if (temp == 0)
                            temp = 0.5f;

                        bloom.Settings = new BloomPostprocess.BloomSettings("Blurry", 0, temp, 1, .1f, 1.0f, 1.0f);
                        blurInterval += gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else if (blurInterval > 500 && blurInterval < 1000 && monsterBlur == true)
                    {
                        bloom.Settings = new BloomPostprocess.BloomSettings("Blurry", 0, 10f - blurInterval / 100f, 1, .1f, 1.0f, 1.0f);
                        blurInterval += gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else if (monsterBlur)
                    {
                        ResetBloom();
                    }

                    // Barrel flash works the same way on a shorter clock: it rises over 250 ms and
                    // falls by 5 - interval / 100 until 500 ms, so it peaks near 2.5.
                    if (barelBlurInterval < 250 && barelBlur == true)
                    {
                        bloom.Visible = true;
                        float temp = barelBlurInterval / 100f;

                        if (temp == 0)
                            temp = 0.5f;

                        bloom.Settings = new BloomPostprocess.BloomSettings("Saturated4", 0.25f, temp, 2f, 1.0f, 2f, 0);
                        barelBlurInterval += gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else if (barelBlurInterval > 250 && barelBlurInterval < 500 && barelBlur == true)
                    {
                        bloom.Settings = new BloomPostprocess.BloomSettings("Saturated4", 0.25f, 5f - barelBlurInterval / 100f, 2f, 1.0f, 2f, 0);
                        barelBlurInterval += gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else if (barelBlur)
                    {
                        ResetBloom();
                    }

                    // Drawn last so the HUD is never covered by play objects.
                    DrawScoreAndLives(sBatch);
                    break;
            }
            sBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// scale = 1 + 0.05 * (sin(6t) + 1), between 1.0 and 1.1, with a period of about 1.05
        /// seconds.
        /// </summary>
        private void CountPulsation(GameTime gameTime)
        {
            double gameTimeInSeconds = gameTime.TotalGameTime.TotalSeconds;
            float wave = (float)Math.Sin(gameTimeInSeconds * 6) + 1;
            scale = 1f + (wave * 0.05f);
        }

        /// <summary>
        /// Draws the title at napisy and moves it up 180 pixels per second until it reaches 50 +
        /// offset.Y; for example, a 16 ms frame moves it about 2.9 pixels. The final frame clears
        /// animation, and the callers then draw the title at its resting place.
        /// </summary>
        private void Animate(double time)
        {
            if (animation)
            {
                sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, napisy), Color.White);
                if (napisy > (50 + offset.Y))
                {
                    napisy -= (float)time * 180;
                }
                else
                {
                    animation = false;
                }
            }
        }

        /// <summary>
        /// Puts bloom back to the subtle preset and to the user's on or off choice, and stops both
        /// flash effects by clearing their flags and timers.
        /// </summary>
        private void ResetBloom()
        {
            bloom.Settings = new BloomPostprocess.BloomSettings("Subtle", 0.5f, 2f, 1.0f, 1.0f, 1.0f, 1.0f);
            if (!bloomOn)
            {
                bloom.Visible = false;
            }
            else
            {
                bloom.Visible = true;
            }
            blurInterval = 0;
            monsterBlur = false;

            barelBlurInterval = 0;
            barelBlur = false;
        }

        /// <summary>
        /// Clears per-level effects: monsters, barrels, lasers, the glue timer, a pending bonus
        /// exit and a pending triple-ball split.
        /// </summary>
        private void ClearMonstersLasersBarelsAndResetRealeseTime()
        {
            monsters.Clear();
            barels.Clear();
            laserBeams.Clear();
            lastReleaseTime = 0;
            bonus = false;
            tBallBalls = 0;
            tball = false;
        }

        /// <summary>
        /// Predicate for List.RemoveAll that removes any item whose Gone flag is set.
        /// </summary>
        private static bool RemoveGone(BasicItem l)
        {
            if (l.Gone)
            {
                return true;
            }
            return false;
        }

        private void DrawScoreAndLives(SpriteBatch sBatch)
        {
            long totalScore = score + levelScore;
            // Shows the running total score + levelScore and the level number counted from 1, at
            // the bottom of the playfield, y 717.
            sBatch.DrawString(_font, "Score: " + totalScore.ToString() + " Lives: " + lives.ToString() + " Level: " + Convert.ToString(currentLevel + 1), new Vector2(15+offset.X, 717+offset.Y), Color.White);

            sBatch.Draw(images["paterns\\maska"], new Vector2(10+offset.X, 715+offset.Y), Color.White);
        }

        /// <summary>
        /// Draws every screen other than play, chosen by the argument rather than by the field of
        /// the same name.
        /// </summary>
        private void ShowScreen(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.SplashScreen:
                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    // The splash title is drawn at screen y 600 without the vertical offset, the
                    // same start as the sliding title's napisy.
                    sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 600), Color.White);
                    break;
                
                case GameState.MenuScreen:

                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    // Until the slide has finished the title moves; after it, the title and its
                    // mask are drawn fixed at 50 + offset.Y.
                    if (animation)
                    {
                        Animate(miliseconds / 1000f);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50+offset.Y), Color.White);
                        sBatch.Draw(images["paterns\\maska_title"], new Vector2(offset.X -166+titleMaskShift, 50+offset.Y), Color.White);
                    }
                    
                    // Rows are 30 pixels apart from y 200; the selected row is drawn red at the
                    // pulsing scale.
                    for (int i = 0; i < menu.Length; i++)
                    {
                        if (i != selectedMenuItem)
                            sBatch.DrawString(_font, menu[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.White);
                        else
                            sBatch.DrawString(_font, menu[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                    }

                    break;

                case GameState.LoadGameMenu:
                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    if (animation)
                    {
                        Animate(miliseconds / 1000f);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50+offset.Y), Color.White);
                    }
                    // All ten slot labels are listed, whether empty or saved.
                    for (int i = 0; i < 10; i++)
                    {
                        if (i != selectedLoadGameMenuItem)
                            sBatch.DrawString(_font, gameSlots[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.White);
                        else
                            sBatch.DrawString(_font, gameSlots[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                    }
                    break;
                case GameState.SaveGameMenu:

                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    if (animation)
                    {
                        Animate(miliseconds / 1000f);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50+offset.Y), Color.White);
                    }
                    for (int i = 0; i < 10; i++)
                    {
                        if (i != selectedSaveGameMenuItem)
                            sBatch.DrawString(_font, gameSlots[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.White);
                        else
                            sBatch.DrawString(_font, gameSlots[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                    }
                    break;

                case GameState.PauseMenu:

                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    if (animation)
                    {
                        Animate(miliseconds / 1000f);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50 + offset.Y), Color.White);
                    }
                    for (int i = 0; i < pauseMenu.Length; i++)
                    {
                        if (i != selectedPauseMenuItem)
                            sBatch.DrawString(_font, pauseMenu[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.White);
                        else
                            sBatch.DrawString(_font, pauseMenu[i], new Vector2(strPos + offset.X, 200 + offset.Y + (i * 30)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                    }
                    break;

                case GameState.ResolutionMenu:
                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    if (animation)
                    {
                        Animate(miliseconds / 1000F);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50 + offset.Y), Color.White);
                    }
                    // Value rows are built from the edited tmp copies and the resolution being
                    // browsed, not from the settings in force, so the menu shows what Accept would
                    // apply.
                    for (int i = 0; i < optionsMenu.Length; i++)
                    {
                        if (i != selectedOptionsItem)
                        {
                            if (optionsMenu[i].StartsWith("Resolution: "))
                            {
                                sBatch.DrawString(_font, "Resolution: " + resolution[selectedResolutionMenuItem].Width.ToString() + " x " + resolution[selectedResolutionMenuItem].Height.ToString(), new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.White);
                            }
                            else if (optionsMenu[i].StartsWith("Full screen: "))
                            {
                                sBatch.DrawString(_font, "Full screen: " + fullScreen.ToString(), new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.White);
                            }
                            else if (optionsMenu[i].StartsWith("Sound: "))
                            {
                                string onOff;
                                if (tmpSnd)
                                {
                                    onOff = "on";
                                }
                                else
                                {
                                    onOff = "off";
                                }

                                sBatch.DrawString(_font, "Sound: " + onOff, new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.White);
                            }
                            else if (optionsMenu[i].StartsWith("Bloom: "))
                            {
                                string onOff;
                                if (tmpBloom)
                                {
                                    onOff = "on";
                                }
                                else
                                {
                                    onOff = "off";
                                }

                                sBatch.DrawString(_font, "Bloom: " + onOff, new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.White);
                            }
                            else
                            {
                                sBatch.DrawString(_font, optionsMenu[i], new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.White);
                            }
                        }
                        else
                        {
                            if (optionsMenu[i].StartsWith("Resolution: "))
                            {
                                sBatch.DrawString(_font, "Resolution: " + resolution[selectedResolutionMenuItem].Width.ToString() + " x " + resolution[selectedResolutionMenuItem].Height.ToString(), new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                            }
                            else if (optionsMenu[i].StartsWith("Full screen: "))
                            {
                                sBatch.DrawString(_font, "Full screen: " + fullScreen.ToString(), new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                            }
                            else if (optionsMenu[i].StartsWith("Sound: "))
                            {
                                string onOff;
                                if (tmpSnd)
                                {
                                    onOff = "on";
                                }
                                else
                                {
                                    onOff = "off";
                                }

                                sBatch.DrawString(_font, "Sound: " + onOff, new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                            }
                            else if (optionsMenu[i].StartsWith("Bloom: "))
                            {
                                string onOff;
                                if (tmpBloom)
                                {
                                    onOff = "on";
                                }
                                else
                                {
                                    onOff = "off";
                                }

                                sBatch.DrawString(_font, "Bloom: " + onOff, new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                            }
                            else
                            {
                                sBatch.DrawString(_font, optionsMenu[i], new Vector2(strPos + offset.X, 200 + offset.Y + (30 * i)), Color.Red, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                            }
                        }
                    }
                    break;

                case GameState.HighScores:
                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    if (animation)
                    {
                        Animate(miliseconds / 1000f);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50+offset.Y), Color.White);
                    }

                    sBatch.DrawString(_font, "High scores", new Vector2(strPos+offset.X, 200+offset.Y), Color.White);

                    for (int i = 0; i < highScores.Length; i++)
                    {
                        sBatch.DrawString(_font, highScores[i], new Vector2(strPos+offset.X, 230 + offset.Y + (30 * i)), Color.White);
                    }
                    break;

                case GameState.SubmitScoreScreen:
                    sBatch.Draw(images["Border\\FRONT-ILLUSTRATION"], new Vector2(offset.X - 161, offset.Y), new Rectangle(0, 0, 810, 980), Color.White);
                    if (animation)
                    {
                        Animate(miliseconds / 1000f);
                    }
                    else
                    {
                        sBatch.Draw(images["Border\\TITLE"], new Vector2(offset.X - 166, 50+offset.Y), Color.White);
                    }

                    sBatch.DrawString(_font, "Enter your name", new Vector2(strPos+offset.X, 200+offset.Y), Color.White);
                    // Name cells sit 20 pixels apart; the current cell pulses at the highlight
                    // scale but stays white.
                    for (int i = 0; i < 8; i++)
                    {
                        if (i != currentLetter)
                        {
                            sBatch.DrawString(_font, playerName[i], new Vector2(strPos + i * 20 + offset.X, 240+offset.Y), Color.White);
                        }
                        else
                        {
                            sBatch.DrawString(_font, playerName[i], new Vector2(strPos + i * 20 + offset.X, 240+offset.Y), Color.White, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0);
                        }
                    }
                    break;

                // Message screens draw the empty playfield frame and a text line with a mask image
                // at its position.
                case GameState.LevelScreen:
                    sBatch.Draw(images["Border\\border"], new Rectangle(offset.X, offset.Y, 647, 714), new Rectangle(0, 0, 647, 714), Color.White);

                    sBatch.DrawString(_font, "Level " + Convert.ToString(currentLevel+1), new Vector2(270+offset.X, 300+offset.Y), Color.White);
                    sBatch.Draw(images["paterns\\maska"], new Vector2(270+offset.X, 290+offset.Y), new Rectangle(0, 0, 300, 200), Color.White);
                    break;

                case GameState.LifeLostScreen:
                    sBatch.Draw(images["Border\\border"], new Rectangle(offset.X, offset.Y, 647, 714), new Rectangle(0, 0, 647, 714), Color.White);

                    sBatch.DrawString(_font, "Life lost", new Vector2(275+offset.X, 300+offset.Y), Color.White);
                    sBatch.Draw(images["paterns\\maska"], new Vector2(265+offset.X, 290+offset.Y), new Rectangle(0, 0, 300, 200), Color.White);
                    break;

                case GameState.GameOverScreen:
                    sBatch.Draw(images["Border\\border"], new Rectangle(offset.X, offset.Y, 647, 714), new Rectangle(0, 0, 647, 714), Color.White);

                    sBatch.DrawString(_font, "Game over", new Vector2(270+offset.X, 300+offset.Y), Color.White);
                    sBatch.Draw(images["paterns\\maska"], new Vector2(265+offset.X, 290+offset.Y), new Rectangle(0, 0, 300, 200), Color.White);
                    break;

                case GameState.YouWonScreen:
                    sBatch.Draw(images["Border\\border"], new Rectangle(offset.X, offset.Y, 647, 714), new Rectangle(0, 0, 647, 714), Color.White);

                    sBatch.DrawString(_font, "Congratulations! You won the game! \r\n       Your score: " + score.ToString(), new Vector2(150+offset.X, 300+offset.Y), Color.White);
                    sBatch.Draw(images["paterns\\maska"], new Vector2(140+offset.X, 290+offset.Y), new Rectangle(0, 0, 400, 200), Color.White);
                    break;

                case GameState.BonusLevel:
                    sBatch.Draw(images["Border\\border"], new Rectangle(offset.X, offset.Y, 647, 714), new Rectangle(0, 0, 647, 714), Color.White);

                    sBatch.DrawString(_font, "Bonus level", new Vector2(250+offset.X, 300+offset.Y), Color.White);
                    sBatch.Draw(images["paterns\\maska"], new Vector2(170+offset.X, 290+offset.Y), new Rectangle(0, 0, 400, 200), Color.White);
                    break;
            }
        }

        private void GetMapList()
        {
            string path = @"./Maps";

            DirectoryInfo d = new DirectoryInfo(path);

            this.mapList.Clear();
            foreach (FileInfo file in d.GetFiles("*.map").OrderBy(f => f.Name))
            {
                this.mapList.Add(file.FullName);
            }
        }

        /// <summary>
        /// Tiles the background with an 8 by 8 grid of the map's pattern texture, 77 pixels apart
        /// across and 88 down, from playfield point (11, 8).
        /// </summary>
        private void DrawPattern(SpriteBatch s)
        {
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    s.Draw(this.images[this.map.patternPath], new Vector2(11+offset.X + (77 * i), 8+offset.Y + (88 * j)), Color.White);
                }
            }
        }

        /// <summary>
        /// About 8 % of removed bricks (a draw above 9200 out of 0 to 9998) drop a barrel. A second
        /// draw from 0 to 99 chooses: 0–39 glue or slow, 40–69 extend, 70–89 triple ball or laser,
        /// 90–97 extra life, 98–99 bonus level.
        /// </summary>
        private void SpawnBarrels(float x, float y)
        {
            int ch = rand.Next(0, 9999);
            if (ch > 9200)
            {
                ch = rand.Next(0, 100);
                // The brick's screen position has the offset taken off, since barrels are given
                // playfield coordinates.
                Barel barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\glue"], BarelType.Glue, offset, soundBank);

                if (ch >= 0 && ch < 40)
                {
                    int c = rand.Next(0, 2);
                    if (c == 0)
                    {
                        barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\glue"], BarelType.Glue, offset, soundBank);
                    }
                    if (c == 1)
                    {
                        barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\slow"], BarelType.Slow, offset, soundBank);
                    }
                }
                if (ch >= 40 && ch < 70)
                {
                    barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\extendent"], BarelType.Extendent, offset, soundBank);
                }
                if (ch >= 70 && ch < 90)
                {
                    int c = rand.Next(0, 2);
                    if (c == 0)
                    {
                        barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\tripleball"], BarelType.TripleBall, offset, soundBank);
                    }
                    else
                    {
                        barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\laser"], BarelType.Laser, offset, soundBank);
                    }
                }
                if (ch >= 90 && ch < 98)
                {
                    barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\live"], BarelType.Live, offset, soundBank);
                }
                if (ch >= 98)
                {
                    barel = new Barel(x - offset.X, y - offset.Y, images["Barels\\bonus-level"], BarelType.BonusLevel, offset, soundBank);
                }

                barels.Add(barel);
            }
        }

        /// <summary>
        /// Called on every play frame: while fewer than 3 monsters exist, a draw above 9990 (8
        /// values in 0 to 9998) spawns one of four kinds at y 10, with a random facing and x from
        /// 20 to 609.
        /// </summary>
        private void SpawnMonsters()
        {
            int ch = rand.Next(0, 9999);

            if (monsters.Count < 3)
            {
                if (ch > 9990)
                {
                    bool isRight;

                    if (rand.Next(0, 1000) > 500)
                    {
                        isRight = true;
                    }
                    else
                    {
                        isRight = false;
                    }

                    ch = rand.Next(0, 4);
                    Monster monster;

                    // The x is drawn in screen space and converted back to playfield space, giving
                    // 20 to 609.
                    int x = rand.Next(20+offset.X, 610+offset.X)-offset.X;


                    // No monster appears while any brick lies within 80 pixels of the playfield
                    // top, the area where monsters enter.
                    bool spawnAreaFree = true;
                    for (int i = 0; i < bricks.Count; i++)
                    {
                        if (bricks[i].Y < 80 + offset.Y)
                        {
                            spawnAreaFree = false;
                        }
                    }

                    if (spawnAreaFree)
                    {
                        if (ch == 0)
                        {
                            monster = new Monster(x, 10, isRight, images["monster\\monster-01-60px-x20"], images["explosion\\explosion_part1"], images["explosion\\explosion_part2"], offset, soundBank);
                        }
                        else if (ch == 1)
                        {
                            monster = new Monster(x, 10, isRight, images["monster\\monster-02-60px-x20"], images["explosion\\explosion_part1"], images["explosion\\explosion_part2"], offset, soundBank);
                        }
                        else if (ch == 2)
                        {
                            monster = new Monster(x, 10, isRight, images["monster\\monster-03-60px-x20"], images["explosion\\explosion_part1"], images["explosion\\explosion_part2"], offset, soundBank);
                        }
                        else
                        {
                            monster = new Monster(x, 10, isRight, images["monster\\monster-04-60px-x20"], images["explosion\\explosion_part1"], images["explosion\\explosion_part2"], offset, soundBank);
                        }

                        monsters.Add(monster);
                    }
                }
            }
        }

        /// <summary>
        /// Loads each file in each subfolder of ./Images and keys it as "folder\\name" with the
        /// last four characters cut off; for example Images/Ball/ball.xnb becomes "Ball\\ball". A
        /// file name shorter than four characters would make Remove throw.
        /// </summary>
        private void LoadGraphics()
        {
            DirectoryInfo d = new DirectoryInfo("./Images");

            foreach (DirectoryInfo dir in d.GetDirectories())
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    this.images.Add(dir.Name + "\\" + file.Name.Remove(file.Name.Length - 4), content.Load<Texture2D>("./Images/" + dir.Name + "/" + file.Name.Remove(file.Name.Length - 4)));
                }
            }

        }

        /// <summary>
        /// For each file in the save folder, reads the header fields and the stored time and labels
        /// the slot given by the file name.
        /// </summary>
        private void FillGameSlots()
        {
            DirectoryInfo d = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Torredor/Bricker/Saves");
            foreach (FileInfo f in d.GetFiles())
            {
                for (int i = 0; i < 10; i++)
                {
                    FileStream fs = new FileStream(f.FullName, FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);

                    int curr = br.ReadInt32();
                    long scor = br.ReadInt64();
                    int liv = br.ReadInt32();

                    // The file name without its extension gives the slot, so "3.sav" fills index 3
                    // with the label "4 <saved time>".
                    string slot = f.Name.Remove(f.Name.Length - 4);

                    gameSlots[Convert.ToInt32(slot)] = Convert.ToInt32(slot) + 1 + " " + br.ReadString();

                    br.Close();
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Loads the map at the given index, or the bonus map for 666, and rebuilds bricks, paddle
        /// and one ready ball; returns false and changes nothing else when the index is past the
        /// last map.
        /// </summary>
        private bool LoadNextLevel(int currentLevel)
        {
            this.levelEnd = 0;
            if (currentLevel < this.mapList.Count || currentLevel == 666)
            {
                // Switches to the level screen unless the splash screen is showing; callers may
                // then set another state.
                if (this.gameState != GameState.SplashScreen)
                {
                    this.gameState = GameState.LevelScreen;
                }

                // The map file is read with BinaryFormatter, so it must hold a serialized Map of
                // the type this program uses.
                Stream openFileStream = System.IO.File.Open(currentLevel == 666 ? "./Maps/Bonus/bonus.map" : this.mapList[currentLevel], FileMode.Open);

                BinaryFormatter deserializer = new BinaryFormatter();

                this.map = (Map)deserializer.Deserialize(openFileStream);
                openFileStream.Close();

                this.bricks.Clear();

                // Each map item becomes a brick drawn 10 pixels higher than stored; its texture
                // key is the item's path without its last four characters, and only bricks that
                // are not hardOne count towards levelEnd.
                foreach (Item it in this.map.bricks)
                {
                    Brick brick = new Brick(it.x, it.y - 10, this.images[it.path.Remove(it.path.Length - 4)], images["brix\\brix-shadow"], it.hardOne, it.hits, offset);
                    this.bricks.Add(brick);
                    if (!brick.hardOne)
                        this.levelEnd++;
                }

                // A new paddle at (300, 650) drops any paddle power-ups held, and the single new
                // ball is made ready at (300, 635).
                this.paletka = new Palette(300, 650, this.images["palette\\normal"], this.images["palette\\laser"], new Texture2D[] { this.images["palette\\extendent-left"], this.images["palette\\extendent-middle"], this.images["palette\\extendent-right"], this.images["palette\\long"] }, offset,soundBank);
                Ball ball = new Ball(300f, 635f, images["Ball\\ball-shadow"], paletka, false, images["Ball\\ball"], offset,soundBank);
                ball.Prepare();
                balls.Clear();
                balls.Add(ball);

                // The background cycles through five patterns by level number; the bonus index 666
                // gives 666 % 5 = 1, so it uses "paterns\\paterns1".
                switch (currentLevel % 5)
                {
                    case 0:
                        {
                            map.patternPath = "paterns\\paterns";
                            break;
                        }
                    case 1:
                        {
                            map.patternPath = "paterns\\paterns1";
                            break;
                        }
                    case 2:
                        {
                            map.patternPath = "paterns\\paterns2";
                            break;
                        }
                    case 3:
                        {
                            map.patternPath = "paterns\\paterns3";
                            break;
                        }
                    case 4:
                        {
                            map.patternPath = "paterns\\paterns4";
                            break;
                        }
                }
                return true;
            }
            return false;
        }
    }
}
