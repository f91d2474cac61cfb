using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

#if ANDROID
using Android.Runtime;
#endif

/// <summary>
/// Extensions to convert RpgMaker items Into XNA assets usable for our games
/// </summary>
public static class XnaExtensions
{
    public static Microsoft.Xna.Framework.Color ReadColor(this BinaryReader br)
    {
        var packedValue = br.ReadUInt32();

        uint r = (packedValue << 24) >> 24;
        uint g = (packedValue << 16) >> 24;
        uint b = (packedValue << 8) >> 24;
        uint a = packedValue >> 24;

        return new Microsoft.Xna.Framework.Color((int)r, (int)g, (int)b, (int)a);
    }

    public static void binary_write(this Microsoft.Xna.Framework.Color col, System.IO.BinaryWriter bw)
    {
        bw.Write(col.PackedValue);
    }


    /// <summary>
    /// Note:current copy build on android only...
    /// </summary>
    /// <param name="name"></param>
    /// <param name="device"></param>
    /// <returns></returns>
    public static Texture2D LoadPng(FileManager fileManager, string name, GraphicsDevice device)
    {
        Texture2D r = null;
        if (fileManager.FileExists(name + ".bin"))
        {
            using (var ms = new MemoryStream(512 * 1024))
            {
                using (var file = fileManager.OpenStreamRead(name + ".bin"))
                {
                    file.MyCopyTo(ms);
                    ms.Position = 0;
                }

                // Get binary reader for the stream.
                BinaryReader br = new BinaryReader(ms);

                int x = br.ReadInt32();
                int y = br.ReadInt32();
                r = new Texture2D(device, x, y);

                var c = new Microsoft.Xna.Framework.Color[x * y];
                for (int i = 0; i < x * y; i++)
                    c[i] = new Microsoft.Xna.Framework.Color(br.ReadByte(), br.ReadByte(), br.ReadByte(), br.ReadByte());

                r.SetData(c);
            }
        }
        return r;
    }

    /// <summary>
    /// Note:current copy build on android only...
    /// </summary>
    /// <param name="name"></param>
    /// <param name="t"></param>
    /// <param name="subsampling"></param>
    public static void SavePng(FileManager fileManager, string name, Texture2D t, int subsampling = 4)
    {
        using (var ms = new MemoryStream(512 * 1024))
        {
            var bw = new BinaryWriter(ms);

            bw.Write(t.Width / subsampling);
            bw.Write(t.Height / subsampling);

            Microsoft.Xna.Framework.Color[] col = new Microsoft.Xna.Framework.Color[t.Width * t.Height];
            t.GetData(col);

            for (int y = 0; y < t.Height / subsampling * subsampling; y+=subsampling)
                for (int x = 0; x < t.Width / subsampling * subsampling; x+=subsampling)
                {
                    bw.Write(col[x + y * t.Width].R);
                    bw.Write(col[x + y * t.Width].G);
                    bw.Write(col[x + y * t.Width].B);
                    bw.Write(col[x + y * t.Width].A);
                }

            using (var file = fileManager.OpenStreamWrite(name + ".bin"))
            {
                ms.Position = 0;
                ms.MyCopyTo(file);
            }
        }
    }

       public static T Content_Load_Binary1<T>(string filename) where T : IBinarizable, new()
    {
        using (var stream = TitleContainer.OpenStream(System.IO.Path.Combine("Content", filename + ".bin")))
        using (var ms = new MemoryStream(512 * 1024))
        {
            stream.MyCopyTo(ms);
            ms.Position = 0;

            // Get binary reader for the stream.
            BinaryReader br = new BinaryReader(ms);

            T r = new T();
            r.binary_read(br);
            return r;
        }
    }


       public static T[] Content_Load_Binary_D2<T>(string filename) where T : IBinarizable, new()
       {
           using (var stream = TitleContainer.OpenStream(System.IO.Path.Combine("Content", filename + ".bin")))
           using (var ms = new MemoryStream(512 * 1024))
           {
               stream.MyCopyTo(ms);
               ms.Position = 0;

               // Get binary reader for the stream.
               BinaryReader br = new BinaryReader(ms);


               var count = br.ReadInt32();
               var r = new T[count];
               for (int i = 0; i < count; i++)
               {
                   var valid = br.ReadBoolean();
                   if (valid)
                   {
                       r[i] = new T();
                       r[i].binary_read(br);
                   }
               }
               return r;
           }
       }
}
