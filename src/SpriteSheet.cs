/*
 * Loads texture atlases together with a semicolon-separated text description of the frames inside
 * them. SpriteSheetLoader reads the image and a matching .txt data file, and turns each non-empty
 * row that does not start with '#' into a SpriteFrame. Every frame from one load points at the
 * same texture. The frames are stored by name in a SpriteSheet, and MultiLoad merges several
 * numbered sheets into one. Both Load overloads read the data file from the Android assets, but
 * only the first reads the image from there; the second reads the image through the content
 * pipeline.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Content;
using System.Text;
using System.Globalization;
using System;

namespace GreatVikingsAdventures
{
	public class SpriteFrame
	{
		public SpriteFrame(Texture2D texture, Rectangle sourceRect, Vector2 size, Vector2 pivotPoint, bool isRotated)
		{
		    Texture = texture;
	        SourceRectangle = sourceRect;
	        Size = size;
	        // Converts the normalized pivot into pixels of the source rectangle. For rotated
	        // frames the axes are swapped and Y is inverted. Example with a 40x20 rectangle and
	        // pivot (0.5, 0.25): unrotated gives (20, 5), and rotated gives (40*0.75, 20*0.5) =
	        // (30, 10).
	        Origin = isRotated ? 
	            new Vector2(sourceRect.Width * (1 - pivotPoint.Y), sourceRect.Height * pivotPoint.X) :
	            new Vector2(sourceRect.Width * pivotPoint.X, sourceRect.Height * pivotPoint.Y);
	        IsRotated = isRotated;
		}

	    public Texture2D Texture { get; private set; }
        public Rectangle SourceRectangle { get; private set; }
        public Vector2 Size { get; private set; }
        public bool IsRotated { get; private set; }
	    public Vector2 Origin { get; private set; }
	}

	public class SpriteSheet
	{
		/// <summary>
		/// Keyed by frame name. Dictionary.Add throws ArgumentException on a duplicate name, so
		/// names must be unique across every sheet merged into one.
		/// </summary>
		readonly IDictionary<string, SpriteFrame> spriteList;

		public SpriteSheet ()
		{
			this.spriteList = new Dictionary<string, SpriteFrame> ();
		}

		public void Add(string name, SpriteFrame sprite)
		{
			this.spriteList.Add (name, sprite);
		}

		/// <summary>
		/// Copies entries one by one. If a name collides, the exception stops the loop and leaves
		/// the entries copied so far in this sheet.
		/// </summary>
		public void Add(SpriteSheet otherSheet)
		{
			foreach(var kvp in otherSheet.spriteList)
				this.spriteList.Add(kvp);
		}

		public bool IsExist(string sprite)
		{
		    return this.spriteList.ContainsKey (sprite);
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name; use IsExist first when the name may be
		/// absent.
		/// </summary>
		public SpriteFrame Sprite (string sprite)
		{
			return this.spriteList [sprite];
		}
	}

	public class SpriteSheetLoader
	{
		readonly ContentManager contentManager;
		readonly GraphicsDevice graphicsDevice;

		public SpriteSheetLoader (ContentManager contentManager,
								  GraphicsDevice graphicsDevice)
		{
			this.contentManager = contentManager;
			this.graphicsDevice = graphicsDevice;
		}

		public SpriteSheet MultiLoad(string imageResourceFormat,
		                             int numSheets)
		{
			var spriteSheet = new SpriteSheet();
			for(var i = 0; i < numSheets; ++i)
			{
				// For example, the format "atlas{0}.png" with numSheets 3 loads atlas0.png,
				// atlas1.png and atlas2.png. Each of these brings its own texture.
				var sheetName = string.Format(imageResourceFormat, i);
				var newSheet = Load(sheetName);
				spriteSheet.Add(newSheet);
			}
			return spriteSheet;
		}

		public SpriteSheet Load(string imageResource)
		{
			// The data file has the image's path with the extension replaced, so "atlas.png" pairs
			// with "atlas.txt".
			var dataFile = Path.ChangeExtension(imageResource, "txt");
			
			Texture2D texture2D;
            Stream stream = Game.Activity.Assets.Open(imageResource);
            texture2D = Texture2D.FromStream(graphicsDevice, stream);
            stream.Dispose();
            
			
			var dataFileRows = ReadDataFile (dataFile);

			var spriteSheet = new SpriteSheet ();

		    // Blank rows and rows starting with '#' are dropped before splitting. The query is
		    // lazy and only runs in the foreach below.
		    var all = dataFileRows.Where(row =>
		    {
		        return !string.IsNullOrEmpty(row) && 
		               !row.StartsWith ("#");
		    })
                .Select (row => row.Split (new [] { ';' }));


		    foreach (var parts in all)
			{
				// This overload is strict: a row with any field count other than ten aborts the
				// whole load. The fields are: name; rotated flag; x, y, width, height; size width
				// and height; pivot x and y.
				if (parts.Length != 10) {
					throw new InvalidDataException ("Incorrect format data in spritesheet data file");
				}
                // Only the value 1 marks a frame as rotated; any other integer means unrotated.
                bool isRotated = (int.Parse(parts[1]) == 1);
                var name = parts [0];
				var sourceRect = new Rectangle (
					int.Parse (parts [2]),
					int.Parse (parts [3]),
					int.Parse (parts [4]),
					int.Parse (parts [5])
				);
				var size = new Vector2 (
					int.Parse (parts [6]),
					int.Parse (parts [7])
				);
				// The pivot is parsed with the invariant culture, so the data file must use '.' as
				// the decimal separator whatever the device locale.
				var pivot = new Vector2 (
					float.Parse (parts [8], CultureInfo.InvariantCulture),
					float.Parse (parts [9], CultureInfo.InvariantCulture)
				);
			    var sprite = new SpriteFrame (texture2D, sourceRect, size, pivot, isRotated);
				spriteSheet.Add (name, sprite);
			}
			return spriteSheet;
		}

		public SpriteSheet Load(string file, Game game)
		{
			// Here the texture is loaded by asset name through the content pipeline, but the data
			// file is still opened from the Android assets as file + ".txt".
			var dataFile = file + ".txt";

			Texture2D texture2D = game.Content.Load<Texture2D> (file);
			
			var dataFileRows = ReadDataFile (dataFile);

			var spriteSheet = new SpriteSheet ();

		    var all = dataFileRows.Where (row =>
		    {
		        return !string.IsNullOrEmpty (row) &&
		               !row.StartsWith ("#");
		    })
                .Select (row => row.Split (new [] { ';' }));


		    foreach (var parts in all)
			{
				// Unlike the other overload, this one silently skips rows with the wrong field
				// count instead of throwing.
				if (parts.Length == 10) 
				{
                    bool isRotated = (int.Parse(parts[1]) == 1);
                    var name = parts [0];
					var sourceRect = new Rectangle (
						int.Parse (parts [2]),
						int.Parse (parts [3]),
						int.Parse (parts [4]),
						int.Parse (parts [5])
					);
					var size = new Vector2 (
						int.Parse (parts [6]),
						int.Parse (parts [7])
					);
					var pivot = new Vector2 (
						float.Parse (parts [8], CultureInfo.InvariantCulture),
						float.Parse (parts [9], CultureInfo.InvariantCulture)
					);
				    var sprite = new SpriteFrame (texture2D, sourceRect, size, pivot, isRotated);
					spriteSheet.Add (name, sprite);
				}
			}
			return spriteSheet;
		}

        private string[] ReadDataFile(string dataFile)
        {
            using (MemoryStream ms = new MemoryStream())
            {

                using (Stream stream = Game.Activity.Assets.Open(dataFile))
                {

                    stream.CopyTo(ms);

                    // Rows are split on '\n' only. With CRLF files a '\r' stays at the end of the
                    // last field, which float.Parse accepts as trailing whitespace.
                    return System.Text.Encoding.Default.GetString(ms.ToArray()).Split('\n');
                }
            }
        }

    }
}
