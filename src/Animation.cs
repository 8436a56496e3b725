/*
 * Turns named texture regions into looping frame animations. AnimationDictionary parses each key
 * into an animation name and a frame number and feeds the frames into an Animation through
 * AddFrame. It then calls InitialiseFrameOrder, so each Animation holds its frames in ascending
 * frame order and can be looked up by lowercase name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class Animation
	{
		private Dictionary<int, TextureCoords> m_framesDictionary;
		
		private TextureCoords[] m_frames;
		
		public Animation()
		{
			m_framesDictionary = new Dictionary<int, TextureCoords>();
		}
		
		public void AddFrame(int frameNum, TextureCoords frame)
		{
			m_framesDictionary.Add(frameNum, frame);
		}

		/// <summary>
		/// Must run before the other accessors, which read only the array; because the dictionary
		/// is cleared, a repeat call keeps only the frames added since.
		/// </summary>
		public void InitialiseFrameOrder()
		{
			List<int> frameNumbers = new List<int>(m_framesDictionary.Keys);
			frameNumbers.Sort();
			
			m_frames = new TextureCoords[frameNumbers.Count];
			for (int i = 0; i < frameNumbers.Count; i++)
			{
				m_frames[i] = m_framesDictionary[frameNumbers[i]];
			}
			m_framesDictionary.Clear();
		}
		
		/// <summary>
		/// The index is floor(elapsed / frameTime) modulo the frame count: with 4 frames and
		/// frameTime 0.1, elapsed 0.35 gives frame 3 and 0.5 gives frame 1.
		/// </summary>
		public TextureCoords GetFrame(float elapsedTime, float frameTime)
		{
			return m_frames[((int)System.Math.Floor(elapsedTime / frameTime)) % m_frames.Length];
		}
		
		public int NumFrames()
		{
			return m_frames.Length;
		}
		
		public TextureCoords GetFirstFrame()
		{
			if (m_frames.Length > 0)
			{
				return m_frames[0];
			}
			
			Console.Write("No frames found in animation\n");
			return null;
		}
	}
	
	public class AnimationDictionary
	{
		private static Regex THREE_PART_REGEX = new Regex(@"([a-zA-Z]+)_([a-zA-Z]+)_([0-9]+)");
		private static Regex TWO_PART_REGEX = new Regex(@"([a-zA-Z]+)_([0-9]+)");
		
		//Names of animations are all lowercase
		private Dictionary<String, Animation> m_animations;
		public AnimationDictionary(TextureCoordsDictionary textureCoords, String name = null)
			: this(textureCoords.GetAllButEmpty(), name)
		{ }
		
		public AnimationDictionary(Dictionary<String, TextureCoords> textureCoords, String name = null)
		{
			m_animations = new Dictionary<string, Animation>();
			
			foreach (String sequenceName in textureCoords.Keys)
			{
				TextureCoords frame = textureCoords[sequenceName];
				
				String animName = null;
				int frameNum = 0;
				
				// Split keeps the captured groups, so "boss_walk_3" gives parts 1 to 3 as boss,
				// walk and 3; keys with any other prefix leave animName null and are skipped.
				if (name != null && THREE_PART_REGEX.IsMatch(sequenceName))
				{
					String[] parts = THREE_PART_REGEX.Split(sequenceName);
					if (parts[1].ToLower() == name)
					{
						animName = parts[2].ToLower();
						frameNum = Convert.ToInt32(parts[3]);
					}
				}
				else
				{
					// Also taken for three-part keys when name is null: the unanchored regex
					// matches the last two parts, so "boss_walk_3" becomes animation walk, frame
					// 3.
					String[] parts = TWO_PART_REGEX.Split(sequenceName);
					animName = parts[1].ToLower();
					frameNum = Convert.ToInt32(parts[2]);
				}
				
				if (animName != null)
				{
					if (!m_animations.ContainsKey(animName))
					{
						m_animations[animName] = new Animation();
					}
					m_animations[animName].AddFrame(frameNum, frame);
				}
			}

			foreach (Animation animSequence in m_animations.Values)
			{
				animSequence.InitialiseFrameOrder();
			}
		}
		
		public Animation Get(String name)
		{
			if (m_animations.ContainsKey(name))
			{
				return m_animations[name];
			};
			
			return null;
		}
	}
}
