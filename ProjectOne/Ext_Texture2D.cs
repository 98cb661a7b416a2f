/*
 * Texture2D helpers that move pixels through GetData and SetData: a power-of-two size check, solid
 * rectangle fills, cropping into new textures, packing frames out of a sprite sheet, and PNG dumps
 * of whole textures or single channels. Every new texture comes from TextureFactory.MakeTexture
 * with a tag made from the source's Tag plus the operation name. Saving creates or overwrites the
 * file named by filename plus ".png".
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;
using RPG;


public static class Ext_Texture2D
{
    public static bool is_pow2(this Texture2D tex)
    {
        // x & (x - 1) clears the lowest set bit, so it is zero only for powers of two and for
        // zero: 64 & 63 = 0, 48 & 47 = 32.
        if ((tex.Width & (tex.Width - 1)) != 0 || (tex.Height & (tex.Height - 1)) != 0) return false;
        return true;
    }

    public static void fill_rect(this Texture2D tex, int x, int y, int width, int height, Color color)
    {
        // Builds width*height copies of the color and writes them to mip level 0; the rectangle
        // has to lie inside the texture.
        int area = width * height;
        Rectangle rect = new Rectangle(x, y, width, height);
        Color[] data = new Color[area];
        for (int i = 0; i < data.Length; i++)
            data[i] = color;
        tex.SetData(0, rect, data, 0, area);
    }

    public static Texture2D Crop(this Texture2D source, GraphicsDevice device, int left, int top, int right, int bottom)
    {
        // left, top, right and bottom are margins cut from each side: a 100x80 source with 10, 5,
        // 20, 15 gives a 70x60 texture read from (10, 5).
        Texture2D target = TextureFactory.MakeTexture(device, source.Width - left - right, source.Height - top - bottom, source.Tag + "->Tex2DExt.Crop");
        Color[] data2 = new Color[target.Width * target.Height];
        source.GetData<Color>(0, new Rectangle(left, top, target.Width, target.Height), data2, 0, data2.Length);
        target.SetData(data2);
        return target;
    }
    public static Texture2D Crop(this Texture2D source, GraphicsDevice device, Rectangle rect)
    {
        Texture2D target = TextureFactory.MakeTexture(device, rect.Width, rect.Height, source.Tag + "->Tex2DExt.Crop");
        Color[] data2 = new Color[target.Width * target.Height];
        source.GetData<Color>(0, rect, data2, 0, data2.Length);
        target.SetData(data2);
        return target;
    }

    #region Saving
    public static Texture2D MultiCrop(this Texture2D source, GraphicsDevice device, Rectangle frame1_source_rect, int n_x, int n_y)
    {
        // The result is an n_x by n_y grid of frame-sized tiles. Tile (i, j) is read at
        // frame1_source_rect shifted by i*source.Width/n_x and j*source.Height/n_y, and written at
        // (i*width, j*height). Example: a 256x128 sheet, n_x 4, n_y 2 and rect (8, 8, 16, 16) give
        // a 64x32 texture, with tile (1, 0) read at (72, 8).
        Texture2D target = TextureFactory.MakeTexture(device, frame1_source_rect.Width * n_x, frame1_source_rect.Height * n_y, source.Tag + "->Tex2DExt.MultiCrop");
        Rectangle rect_target = frame1_source_rect;
        rect_target.X = 0; rect_target.Y = 0;
        int area = frame1_source_rect.Area();
        for (int i = 0; i < n_x; i++)
        {
            for (int j = 0; j < n_y; j++)
            {
                Rectangle source_rect = frame1_source_rect;
                source_rect.Offset(i * source.Width / n_x, j * source.Height / n_y);

                Color[] colordata = new Color[area];
                source.GetData(0, source_rect, colordata, 0, colordata.Length);
                rect_target.X = i * source_rect.Width;
                rect_target.Y = j * source_rect.Height;
                target.SetData(0, rect_target, colordata, 0, colordata.Length);
                rect_target.Offset(rect_target.Width, 0);
            }
        }

        return target;
    }
    public static void SaveChannels(this Texture2D source)
    {
        // Writes red.png, green.png, blue.png and alpha.png, each as a grayscale image.
        source.SaveChannelPng(0, "red");
        source.SaveChannelPng(1, "green");
        source.SaveChannelPng(2, "blue");
        source.SaveChannelPng(3, "alpha");
    }
    public static void SaveChannelPng(this Texture2D source, short channel, string filename)
    {
        // Channel 4 is accepted and skips extraction, so the full-color pixels are saved
        // unchanged.
        if (channel < 0 || channel > 4) throw new ArgumentOutOfRangeException("channel");

        Texture2D target = TextureFactory.MakeTexture(source.GraphicsDevice, source.Width, source.Height, false, SurfaceFormat.Color, source.Tag + "->Tex2DExt.SaveChannelJpg");

        Color[] data2 = new Color[source.Width * source.Height];
        source.GetData<Color>(data2);

        if (channel != 4)
        {
            for (int j = 0; j < data2.Length; j++)
            {
                byte val;
                switch (channel)
                {
                    case 0: val = data2[j].R; break;
                    case 1: val = data2[j].G; break;
                    case 2: val = data2[j].B; break;
                    default: val = data2[j].A; break;
                }
                // The chosen channel becomes a gray level at full opacity, so an alpha mask is
                // saved as a visible grayscale picture.
                data2[j].R = val;
                data2[j].G = val;
                data2[j].B = val;
                data2[j].A = 255;

            }
        }
        target.SetData<Color>(data2);
        FileStream stream = new FileStream(filename + ".png", FileMode.Create);

        target.SaveAsPng(stream, target.Width, target.Height);
        stream.Close();
    }

    public static void SavePngShort(this Texture2D source, string filename)
    {
        FileStream stream = new FileStream(filename + ".png", FileMode.Create);
        // Any exception from SaveAsPng is caught and ignored, and the stream is closed afterwards,
        // so a failed save leaves whatever was written.
        try
        {

            source.SaveAsPng(stream, source.Width, source.Height);
        }
        catch (Exception e)
        {
        }
        stream.Close();
    }
    #endregion
}
