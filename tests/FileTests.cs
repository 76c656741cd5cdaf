/*
 * Checks what the game keeps in its data folder across restarts: save slots, options, the high
 * score table and the sound cues. A restart is a second Driver opened on the first one's data
 * folder, so the new game reads what the old one wrote. Save files and the high score file are
 * also read directly with BinaryReader to check how they are laid out.
 */
using System;
using System.IO;
using System.Linq;
using Arkanoid;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    // Jobs 11 to 16: saved games, options, high scores, name entry and sound, kept across restarts.
    public class FileTests
    {
        [Fact]
        public void ASavedSlotIsListedAfterARestartAndLoadsItsLevelScoreAndLives()
        {
            string data;
            string label;
            using (var d = new Driver())
            {
                data = d.Data;
                d.Menu("New game");
                // Level index 1 is the second map, so after loading, level02's bricks are
                // expected.
                d.Set("currentLevel", 1);
                d.Set("score", 1234L);
                d.Set("lives", 2);
                d.Press(Keys.Escape);
                d.Menu("Save game");
                Assert.Equal(GameState.SaveGameMenu, d.State);
                d.Press(Keys.Enter);
                label = d.Get<string[]>("gameSlots")[0];
                // A slot label begins with the level index and a space.
                Assert.StartsWith("1 ", label);
                // The file was written on the first Enter, so lives changed now do not reach it:
                // the file still holds 2.
                d.Set("lives", 1);
                d.Press(Keys.Enter);
                d.Press(Keys.Escape);
                Assert.Equal(GameState.PauseMenu, d.State);
                using var br = new BinaryReader(File.OpenRead(Path.Combine(d.Folder, "Saves", "0.sav")));
                // The save layout is the level as Int32, then the score as Int64, then the lives
                // as Int32.
                Assert.Equal((1, 1234L, 2), (br.ReadInt32(), br.ReadInt64(), br.ReadInt32()));
            }
            using (var d = new Driver(data))
            {
                Assert.Equal(label, d.Get<string[]>("gameSlots")[0]);
                d.Menu("Load game");
                // Enter on the empty second slot leaves the load menu open, and Up back to the
                // first slot loads it.
                d.Press(Keys.Down);
                d.Press(Keys.Enter);
                Assert.Equal(GameState.LoadGameMenu, d.State);
                d.Press(Keys.Up);
                d.Press(Keys.Enter);
                Assert.Equal(GameState.LevelScreen, d.State);
                Assert.Equal((1, 1234L, 2), (d.Get<int>("currentLevel"), d.Get<long>("score"), d.Get<int>("lives")));
                Assert.Equal(d.Places("Maps/level02.map"), d.Places());
            }
        }

        /// <summary>
        /// Reads the first entry of the private _volume array of the AudioCategory the game holds,
        /// the value these cases take as its volume.
        /// </summary>
        static float Volume(Driver d) => ((float[])typeof(AudioCategory).GetField("_volume", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(d.Get<AudioCategory>("category")))[0];

        [Fact]
        public void OptionsApplyAndAreReadAtTheNextStartEscapeLeavesThem()
        {
            string data;
            using (var d = new Driver())
            {
                data = d.Data;
                // A change to the third option followed by Escape is thrown away: sound stays on
                // and the volume stays 1.
                d.Menu("Options");
                d.Press(Keys.Down);
                d.Press(Keys.Down);
                d.Press(Keys.Right);
                d.Press(Keys.Escape);
                Assert.Equal(GameState.MenuScreen, d.State);
                Assert.True(d.Get<bool>("tmpSnd"));
                Assert.Equal(1f, Volume(d));

                // After the first two options are changed and Enter confirms, bloom is hidden, the
                // volume is 0 and the back buffer takes the chosen resolution.
                d.Press(Keys.Enter);
                d.Press(Keys.Right);
                d.Press(Keys.Down);
                d.Press(Keys.Right);
                d.Press(Keys.Down);
                d.Press(Keys.Enter);
                Assert.Equal(GameState.MenuScreen, d.State);
                Assert.False(d.Get<BloomPostprocess.BloomComponent>("bloom").Visible);
                Assert.Equal(0f, Volume(d));
                Resolution r = d.Get<Resolution>("currentResolution");
                Assert.Equal((r.Width, r.Height), (d.Game.GraphicsDevice.PresentationParameters.BackBufferWidth, d.Game.GraphicsDevice.PresentationParameters.BackBufferHeight));
                // The playfield is centred: for 1024 by 768 the offset is 512 - 323 = 189 across
                // and 384 - 380 = 4 down.
                Assert.Equal(new Offset(r.Width / 2 - 323, r.Height / 2 - 380), d.Offset);
            }
            using (var d = new Driver(data))
            {
                // The next start reads the saved choices, so sound and bloom begin switched off.
                Assert.False(d.Get<bool>("soundOn"));
                Assert.False(d.Get<bool>("bloomOn"));
                Assert.False(d.Get<BloomPostprocess.BloomComponent>("bloom").Visible);
                Assert.Equal(0f, Volume(d));
            }
        }

        [Fact]
        public void TheFirstStartMakesTheHighScoreTable()
        {
            using var d = new Driver();
            // A new table holds ten entries, each a score of 0 with eight dots for the name.
            Assert.Equal(Enumerable.Repeat("0 ........", 10), d.Get<string[]>("highScores"));
            using var br = new BinaryReader(File.OpenRead(Path.Combine(d.Folder, "highscores.dat")));
            // Entries are stored as BinaryWriter's length-prefixed strings, with the first entry
            // first.
            Assert.Equal("0 ........", br.ReadString());
            d.Menu("High scores");
            Assert.Equal(GameState.HighScores, d.State);
        }

        static void LoseTheLastLife(Driver d, long score)
        {
            // With one life left, a ball dropped 700 px below the playfield top ends the game, and
            // Enter leaves the game over screen.
            d.Menu("New game");
            d.Set("score", score);
            d.Set("lives", 1);
            d.Press(Keys.Space);
            d.Balls[0].Y = 700 + d.Offset.Y;
            d.Frames(1);
            Assert.Equal(GameState.GameOverScreen, d.State);
            d.Press(Keys.Enter);
        }

        [Fact]
        public void ARankingScoreAsksForANameAndIsStoredAtItsRank()
        {
            string data;
            using (var d = new Driver())
            {
                data = d.Data;
                LoseTheLastLife(d, 500);
                Assert.Equal(GameState.SubmitScoreScreen, d.State);
                // These keys leave the name AB C: the X typed in the second place ends up as B,
                // and Space puts a blank in the third.
                foreach (Keys k in new[] { Keys.A, Keys.Right, Keys.X, Keys.Escape, Keys.B, Keys.Right, Keys.Space, Keys.Right, Keys.C, Keys.Left, Keys.Left, Keys.Enter })
                    d.Press(k);
                Assert.Equal(GameState.MenuScreen, d.State);
                Assert.Equal("500 AB C", d.Get<string[]>("highScores")[0]);

                LoseTheLastLife(d, 300);
                // A score of 300 ranks second, and a single Enter keeps the name typed last time.
                d.Press(Keys.Enter);
                Assert.Equal(new[] { "500 AB C", "300 AB C", "0 ........" }, d.Get<string[]>("highScores").Take(3));

                // A score of 0 does not rank above any stored entry, so no name is asked for.
                LoseTheLastLife(d, 0);
                Assert.Equal(GameState.MenuScreen, d.State);
            }
            using (var d = new Driver(data))
                Assert.Equal("300 AB C", d.Get<string[]>("highScores")[1]);
        }

        [Fact]
        public void EveryCueTheGamePlaysIsInTheSoundBank()
        {
            using var d = new Driver();
            // Looking each cue up by name shows that the sound bank holds it.
            foreach (string cue in new[] { "SND12", "SND20 (2)", "bounce", "SND28 (2)", "SND06", "SND09", "SND16", "laser", "SND17" })
                Assert.Equal(cue, d.Sounds.GetCue(cue).Name);
        }
    }
}
