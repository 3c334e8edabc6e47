/*
 * Holds named sprite arrays set in the inspector and returns the array whose description matches a
 * given string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Template.Helpers{
	[Serializable]
	public class SpriteSettings
	{
		public List<SpriteArraySet> spriteSets = new List<SpriteArraySet>();

		public SpriteSettings(){

		}

		public Sprite[] ReturnSprites(string description){

			// Takes the first matching set, so the description must exist in spriteSets; with
			// duplicates the earlier entry wins.
			return spriteSets.FirstOrDefault(x => x.description == description).sprites;
		}
	}
	[Serializable]
	public class SpriteArraySet{
		public string description;
		public Sprite[] sprites;
		public SpriteArraySet(){}
	}
}
