/*
 * Entry point: sets up file access under the game folder name and loads preferences, then runs
 * Game1 and disposes it when the run ends, showing any exception thrown while running in a message
 * box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RPG;

namespace ProjectOne
{
    static class Program
    {
        private static Game1 game;
        static string gameFolderName = "Doom and Destiny";
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // These two calls sit outside the try, so a failure in them never reaches the message
            // box.
            FileTools.Init( gameFolderName );
            Preferences.Load();
            try
            {
                using( Game1 game = new Game1() )
                {
                    game.Run();
                }
            } catch( Exception e )
            {
                System.Windows.Forms.MessageBox.Show( e.ToString() );
            }
        }
    }
}
