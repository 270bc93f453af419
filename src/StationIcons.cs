/*
 * Turns a base64 string holding raw-deflate-compressed 128×128 RGBA pixels into a Unity sprite at
 * runtime. Create decodes the base64 and inflates exactly Size×Size×4 bytes. It packs those bytes
 * into Color32 pixels, uploads them to a clamped texture without mipmaps and wraps that texture in
 * a centred sprite. Any failure, including a stream that ends early, returns null instead of
 * throwing, so callers must handle a null sprite.
 */
using System;
using System.IO;
using System.IO.Compression;
using Jotunn;
using Jotunn.Managers;
using UnityEngine;

namespace SapStationMod
{
    // Іконки вбудовані в мод і створюються на льоту (без завантажень чи builtin_assets).
    public static partial class StationIcons
    {
        /// <summary>
        /// Side length in pixels; the inflated data must supply at least Size×Size×4 = 65536 bytes.
        /// </summary>
        const int Size = 128;

        // Порожня прозора іконка 128×128 (сирий deflate RGBA у base64): заглушка, доки немає малюнків.
        public const string Blank = "7cEBAQAAAICQ/q/uCAoAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABq";

        // Перетворює вбудований base64-рядок (RGBA) на спрайт-іконку.
        public static Sprite Create(string base64, string name)
        {
            try
            {
                byte[] data = Convert.FromBase64String(base64);

                // Розпаковуємо ресурс і відразу читаємо його у байти.
                byte[] raw = new byte[Size * Size * 4];
                using (MemoryStream ms = new MemoryStream(data))
                using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Decompress))
                {
                    int got = 0;
                    // A single deflate Read may return fewer bytes than requested, so reading
                    // repeats until the buffer is full or the stream reports no more data.
                    while (got < raw.Length)
                    {
                        int n = ds.Read(raw, got, raw.Length - got);
                        if (n <= 0) break;
                        got += n;
                    }
                    // Data shorter than 65536 bytes yields null rather than a partly filled icon;
                    // anything past 65536 bytes is never read, so longer data still passes.
                    if (got != raw.Length) return null;
                }

                // Збираємо байти в масив Color32.
                Color32[] pixels = new Color32[Size * Size];
                for (int i = 0; i < pixels.Length; i++)
                {
                    // Four bytes per pixel in R, G, B, A order; pixel i starts at byte 4i, so
                    // pixel 2 reads bytes 8 to 11.
                    pixels[i] = new Color32(raw[i * 4], raw[i * 4 + 1],
                        raw[i * 4 + 2], raw[i * 4 + 3]);
                }

                Texture2D tex = new Texture2D(Size, Size, TextureFormat.RGBA32, false)
                {
                    name = name,
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Bilinear
                };
                tex.SetPixels32(pixels);
                tex.Apply();

                // Centre pivot at 100 pixels per unit, so the 128-pixel sprite spans 1.28 world
                // units.
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, Size, Size),
                    new Vector2(0.5f, 0.5f), 100f);
                sprite.name = name;
                return sprite;
            }
            catch (Exception ex)
            {
                // Invalid base64 and corrupt deflate data both end here as exceptions; the warning
                // names the icon that failed.
                Jotunn.Logger.LogWarning(
                    "Не вдалося створити іконку '" + name + "': " + ex.Message);
                return null;
            }
        }

    }
}
