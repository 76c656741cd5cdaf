// Runs the game frame by frame in this process, with a data folder of its own, and presses keys
// through MonoGame's own keyboard state. Game1's private fields are read and set by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using Arkanoid;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    sealed class Driver : IDisposable
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", All);

        public readonly Game1 Game;
        public readonly string Data;

        public Driver(string data = null)
        {
            Data = data ?? Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            Game = new Game1();
            // One frame is one update, however late it comes on a busy machine.
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            Frames(1);
        }

        public string Folder => Path.Combine(Data, "Torredor", "Bricker");

        public T Get<T>(string name) => (T)Field(name).GetValue(Game);

        public void Set(string name, object value) => Field(name).SetValue(Game, value);

        static FieldInfo Field(string name) => typeof(Game1).GetField(name, All);

        public GameState State => Get<GameState>("gameState");

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Game.RunOneFrame();
        }

        public void Hold(params Keys[] keys) => setKeys.Invoke(null, new object[] { new List<Keys>(keys) });

        /// <summary>Holds the keys for one frame and lets them go for the next.</summary>
        public void Press(params Keys[] keys)
        {
            Hold(keys);
            Frames(1);
            Hold();
            Frames(1);
        }

        /// <summary>From the splash screen, Up or Down to the menu item and Enter.</summary>
        public void Menu(string item)
        {
            if (State == GameState.SplashScreen)
                Press(Keys.Enter);
            string[] menu = Get<string[]>(State == GameState.PauseMenu ? "pauseMenu" : "menu");
            int at = Get<int>(State == GameState.PauseMenu ? "selectedPauseMenuItem" : "selectedMenuItem");
            for (; menu[at] != item; at = (at + 1) % menu.Length)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        public static Map ReadMap(string file)
        {
            using var fs = File.OpenRead(file);
            return (Map)new BinaryFormatter().Deserialize(fs);
        }

        /// <summary>Where the bricks of a map stand on the screen, and where the game's bricks stand.</summary>
        public IEnumerable<(int, int)> Places(string file) => ReadMap(file).bricks.Select(i => (i.x + Offset.X, i.y - 10 + Offset.Y));
        public IEnumerable<(int, int)> Places() => Bricks.Select(b => ((int)b.X, (int)b.Y));

        /// <summary>Breaks every breakable brick, one a frame.</summary>
        public void ClearLevel()
        {
            foreach (Brick b in Bricks.Where(b => !b.hardOne).ToList())
            {
                b.hit = true;
                Frames(1);
            }
        }

        /// <summary>Clears the level played and checks that the second map comes next.</summary>
        public void ClearToLevelTwo()
        {
            ClearLevel();
            Assert.Equal(GameState.LevelScreen, State);
            Assert.Equal(1, Get<int>("currentLevel"));
            Assert.Equal(Places("Maps/level02.map"), Places());
        }

        public Texture2D Image(string key) => Get<Dictionary<string, Texture2D>>("images")[key];
        public SoundBank Sounds => Get<SoundBank>("soundBank");
        public Offset Offset => Get<Offset>("offset");
        public List<Brick> Bricks => Get<List<Brick>>("bricks");
        public List<Ball> Balls => Get<List<Ball>>("balls");
        public Palette Paddle => Get<Palette>("paletka");

        public void Dispose()
        {
            Hold();
            Game.Dispose();
        }
    }
}
