/*
 * Creates textures and render targets on the given graphics device, giving each the name passed in
 * from. Each method calls MC.preRegister before construction and MC.register with the new object
 * and from after it. Overloads that take a surface format replace Dxt5 with Color when is_pow2
 * rejects either side.
 */
using RPG;
using Microsoft.Xna.Framework.Graphics;

using System;

namespace RPG {
	public static class TextureFactory {

		/// <summary>
		/// Tests whether log base 2 of each side has no fractional part. 300 gives a fractional log
		/// and fails, while 0 or a negative size gives a non-finite result, which also fails.
		/// </summary>
		public static bool is_pow2(int width, int height)
		{
			if(Math.Log(width, 2) % 1 != 0){ return false; }
			if(Math.Log(height, 2) % 1 != 0){ return false; }
			return true;
		}
		
		public static Texture2D MakeTexture(GraphicsDevice graphicsDevice, int width, int height, string from) {
			MC.preRegister();
			Texture2D r = new Texture2D(graphicsDevice, width, height);
            r.Name = from;
			MC.register(r,from);
			return r;
		}

		public static Texture2D MakeTexture(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, string from) {
			if(preferredFormat == SurfaceFormat.Dxt5 && !is_pow2(width,height)) preferredFormat = SurfaceFormat.Color;
			MC.preRegister();
			Texture2D r = new Texture2D(graphicsDevice, width,height,mipMap,preferredFormat);
            r.Name = from;
			MC.register(r,from);
			return r;
		}

		public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, string from) {
			MC.preRegister();
			// Caps each side at 2048, so 3000 x 1000 becomes 2048 x 1000. The other overloads pass
			// sizes through unchanged.
			RenderTarget2D r = new RenderTarget2D(graphicsDevice, Math.Min(width,2048),Math.Min(height,2048));
            r.Name = from;
			MC.register(r,from);
			return r;
		}
		
		public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, string from) {
			if(preferredFormat == SurfaceFormat.Dxt5 && !is_pow2(width,height)) preferredFormat = SurfaceFormat.Color;
			   
			MC.preRegister();
			RenderTarget2D r = new RenderTarget2D(graphicsDevice, width,height,mipMap,preferredFormat,preferredDepthFormat);
            r.Name = from;
			MC.register(r,from);
			return r;
		}
		
		public static RenderTarget2D MakeRenderTarget(
		GraphicsDevice graphicsDevice, int width, 
		int height, 
		bool mipMap, 
		SurfaceFormat preferredFormat, 
		DepthFormat preferredDepthFormat, 
		int preferredMultiSampleCount, 
		RenderTargetUsage usage, string from) {
			if(preferredFormat == SurfaceFormat.Dxt5 && !is_pow2(width,height)) preferredFormat = SurfaceFormat.Color;
			// A requested count of 1 is passed on as 0, and any other count goes through
			// unchanged.
			if(preferredMultiSampleCount == 1) preferredMultiSampleCount = 0;
				
			MC.preRegister();
			RenderTarget2D r = new RenderTarget2D(graphicsDevice, width,height,mipMap,preferredFormat,preferredDepthFormat,preferredMultiSampleCount,usage);
            r.Name = from;
			MC.register(r,from);
			return r;
		}
	}
}
