/*
 * Plain holder for the graphics device, its manager, a sprite batch kept as object and the content
 * manager; the constructor sets none of them, so callers fill the fields.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

namespace RPG
{
    public class GameServices
    {
        public GraphicsDevice GraphicsDevice;
        public GraphicsDeviceManager graphics;

        public object spriteBatch;

        public ContentManager contentManager;

        public GameServices()
        {

        }
    }
}
