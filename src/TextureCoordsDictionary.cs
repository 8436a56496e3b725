/*
 * Reads a packed texture atlas description from XML into one TextureCoords per sprite: a
 * normalized UV rectangle plus sizes and trim offsets. The dictionary stores these by name, looks
 * them up exactly and then case-insensitively, and can point missing names at a shared "Empty"
 * frame.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using System.Xml;
using System.Xml.Linq;
using System.Linq;
using Sce.PlayStation.Core.Graphics;

namespace SamuraiBeatdown
{
	public class TextureCoords
	{
		public Vector2 Total_Trimmed_Space 
		{ 
			get; 
			set; 
		}
		
		public Vector2 Translation_UntrimmedBL_to_TrimmedBL 
		{ 
			get; 
			set; 
		}
		
		public Vector2 Translation_UntrimmedTL_to_TrimmedBL 
		{ 
			get; 
			set; 
		}
		
		public Vector2 Translation_TrimmedBR_to_UntrimmedBR 
		{ 
			get; 
			set; 
		}
		
		public Vector2 TrimmedSize 
		{ 
			get; 
			set; 
		}
		
		public Vector2 UntrimmedSize 
		{ 
			get; 
			set; 
		}
		
		public TRS UV 
		{ 
			get; 
			set; 
		}
		
		public string Name 
		{ 
			get; 
			set; 
		}
		
		public Vector2 Scale 
		{ 
			get; 
			set; 
		}

		/// <summary>
		/// trimAmount is measured from the untrimmed bottom-left. For example, untrimmed 100×80,
		/// trimmed 60×50 and trim (10,5) give UntrimmedTL_to_TrimmedBL (10,-75),
		/// TrimmedBR_to_UntrimmedBR (30,5) and Total_Trimmed_Space (40,30).
		/// </summary>
		public TextureCoords(string name, TRS trimmedUV, Vector2 trimmedSize, Vector2 untrimmedSize, Vector2 trimAmount)
		{
			this.Name = name;
			this.UV = trimmedUV;
			this.TrimmedSize = trimmedSize;
			this.UntrimmedSize = untrimmedSize;
			this.Scale = Vector2.One;
			this.Translation_UntrimmedBL_to_TrimmedBL = trimAmount;
			this.Translation_UntrimmedTL_to_TrimmedBL = new Vector2(trimAmount.X,-(untrimmedSize.Y - trimAmount.Y));
			this.Translation_TrimmedBR_to_UntrimmedBR = new Vector2(untrimmedSize.X - trimAmount.X - trimmedSize.X,trimAmount.Y);
			this.Total_Trimmed_Space = untrimmedSize - trimmedSize;
		}
	}

	public class TextureCoordsDictionary
	{
		private const string EMPTY_NAME = "Empty";
		private Dictionary<string, TextureCoords> m_coords;

		public TextureCoordsDictionary()
		{
			m_coords = new Dictionary<string, TextureCoords>();
		}

		/// <summary>
		/// Copies the name map, but shares the TextureCoords objects with the source.
		/// </summary>
		public TextureCoordsDictionary(TextureCoordsDictionary coords)
		{
			m_coords = coords.GetAll();
		}

		public void Add(string name, TextureCoords coords)
		{
			// A name added again replaces the earlier entry.
			m_coords[name] = coords;
		}

		public bool HasEmpty()
		{
			return m_coords.ContainsKey(EMPTY_NAME);
		}

		public List<string> NonEmptyNames()
		{
			var names = new List<string>();
			foreach (var name in m_coords.Keys)
			{
				if (name != EMPTY_NAME) 
				{
					names.Add(name);
				}
			}

			return names;
		}

		/// <summary>
		/// Each listed name that is not yet present maps to the same Empty instance, and existing
		/// names are left alone. Without an Empty frame, this only prints a message.
		/// </summary>
		public void AddEmpties(List<string> names)
		{
			if (!HasEmpty()) 
			{
				Console.Write("Cannot add empty texture coordinates to a texture that doesn't provide an initial empty frame\n");
				return;
			}
			foreach (var name in names)
			{
				if(!m_coords.ContainsKey(name))
				{
					m_coords[name] = m_coords[EMPTY_NAME];
				}
			}
		}

		/// <summary>
		/// Tries an exact match first, then a linear case-insensitive scan that returns the first
		/// hit in enumeration order. It returns null when nothing matches.
		/// </summary>
		public TextureCoords Get(string name)
		{
			if (m_coords.ContainsKey(name)) return m_coords[name];
			foreach(var kvp in m_coords)
			{
				if(kvp.Key.ToLower() == name.ToLower())
				{
					return kvp.Value;
				}
			}
			return null;
		}

		public Dictionary<string, TextureCoords> GetAll()
		{
			return new Dictionary<string, TextureCoords>(m_coords);
		}

		public Dictionary<string, TextureCoords> GetAllButEmpty()
		{
			var temp = new Dictionary<string, TextureCoords>(m_coords);
			if (temp.ContainsKey(EMPTY_NAME))
			{
				temp.Remove(EMPTY_NAME);
			}
			return temp;
		}
	}

	public class PackedTextureReader
	{
		public PackedTextureReader ()
		{
		}

		public static TextureCoordsDictionary Read(String spriteInfoFile)
		{
			XDocument doc;
			// DTD processing is prohibited and there is no resolver, so no external entities or
			// DTDs are loaded.
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var reader = XmlReader.Create(spriteInfoFile, settings))
			{
				doc = XDocument.Load(reader);
			}
			var xTextureAtlas = doc.Descendants("TextureAtlas").FirstOrDefault();
			// Atlas pixel dimensions are used to normalize every sprite rectangle.
			float fileWidth = Convert.ToInt32(xTextureAtlas.Attribute("width").Value);
			float fileHeight = Convert.ToInt32(xTextureAtlas.Attribute("height").Value);
			XElement[] xSprites = doc.Descendants("sprite").ToArray();
			var coords = new TextureCoordsDictionary();
			foreach(var xSprite in xSprites)
			{
				var texCoord = ReadTextureCoords(xSprite, fileWidth, fileHeight);
				// When sprites share a name, the later one replaces the earlier one.
				coords.Add(texCoord.Name, texCoord);
			}
			return coords;
		}

		private static TextureCoords ReadTextureCoords(XElement element, float fileWidth, float fileHeight)
		{
			var name = element.Attribute("n").Value;
			
			float x = Convert.ToInt32(element.Attribute("x").Value);
			float y = Convert.ToInt32(element.Attribute("y").Value);
			float width = Convert.ToInt32(element.Attribute("w").Value);
			float height = Convert.ToInt32(element.Attribute("h").Value);
			// Negative sizes are clamped to zero.
			width = width < 0 ? 0 : width; 
			height = height < 0 ? 0 : height; 

			// XML y counts down from the top, but UV origin is at the bottom. For example, with
			// file height 512, y 100 and h 50, T.y = 1 - 150/512 ≈ 0.707.
			TRS trs = new TRS
			{
				T = new Vector2(x/fileWidth, 1-(y+height)/fileHeight),
				R = new Vector2(1,0),
				S = new Vector2(width/fileWidth, height/fileHeight)
			};

			Vector2 trimmedSize = new Vector2(width,height);

			// An oW attribute means oH, oX and oY are read as well. Otherwise the sprite counts as
			// untrimmed with zero offset.
			bool nonTrivialUntrimmedSize = !(element.Attribute("oW") == null);

			float untrimmedWidth = nonTrivialUntrimmedSize ? Convert.ToInt32(element.Attribute("oW").Value) : width;
			float untrimmedHeight = nonTrivialUntrimmedSize ? Convert.ToInt32(element.Attribute("oH").Value) : height;

			Vector2 untrimmedSize = new Vector2(untrimmedWidth, untrimmedHeight); 

			float trim_x = nonTrivialUntrimmedSize ? Convert.ToInt32(element.Attribute("oX").Value) : 0;
			float trim_y = nonTrivialUntrimmedSize ? Convert.ToInt32(element.Attribute("oY").Value) : 0;
			// oY is a top gap, converted here to a bottom gap. For example, untrimmed height 80,
			// trimmed height 50 and oY 5 give 25.
			Vector2 trimAmount = new Vector2(trim_x, untrimmedSize.Y - trimmedSize.Y - trim_y);

			return new TextureCoords(name, trs, trimmedSize, untrimmedSize, trimAmount);
		}

	}
}
