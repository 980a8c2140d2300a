// Stand-in for the Spine runtime (spine-csharp, namespace Spine): skeleton data read from Spine's JSON (animation
// names and lengths, skins), a skeleton's skin, and the AnimationState's tracks that play animations on the engine
// clock and raise Complete. No bones, no drawing. Only what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Spine
{
	/// <summary>An animation of the skeleton data: its name and length in seconds.</summary>
	public class Animation
	{
		// Spine keeps these internal; the game reads them (its Spine source sat in the same assembly).
		public string name;
		internal float duration;

		internal Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}
	}

	/// <summary>What a skeleton JSON holds that the game uses: the animations and the skins.</summary>
	public class SkeletonData
	{
		/// <summary>The length of an animation whose data gives no key times.</summary>
		internal const float DefaultDuration = 1f;
		internal readonly List<Animation> animations = new List<Animation>();
		internal readonly List<string> skins = new List<string>();

		public Animation FindAnimation(string animationName) => animations.FirstOrDefault(a => a.name == animationName);

		/// <summary>Reads Spine's JSON: "animations" by name (length = the last key time in any timeline) and "skins".</summary>
		internal static SkeletonData FromJson(string json)
		{
			var data = new SkeletonData();
			var root = JObject.Parse(json);
			switch (root["skins"])
			{
				case JObject byName: data.skins.AddRange(byName.Properties().Select(p => p.Name)); break; // Spine 3.7 and older
				case JArray list: data.skins.AddRange(list.OfType<JObject>().Select(s => (string)s["name"]).Where(n => n != null)); break;
			}
			if (root["animations"] is JObject anims)
				foreach (var p in anims.Properties())
				{
					var times = p.Value.SelectTokens("..time").Where(t => t.Type == JTokenType.Float || t.Type == JTokenType.Integer).Select(t => (float)t).ToArray();
					data.animations.Add(new Animation(p.Name, times.Length > 0 ? times.Max() : DefaultDuration));
				}
			return data;
		}
	}

	/// <summary>A skeleton made from the data; it keeps the skin shown.</summary>
	public class Skeleton
	{
		internal readonly SkeletonData data;
		internal string skin;

		internal Skeleton(SkeletonData data)
		{
			this.data = data;
		}

		public void SetSkin(string skinName)
		{
			if (!data.skins.Contains(skinName)) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
			skin = skinName;
		}
	}

	/// <summary>An animation playing, or waiting to play, on a track.</summary>
	public class TrackEntry
	{
		// Spine keeps the field internal; the game reads it (its Spine source sat in the same assembly).
		public Animation animation;
		internal int trackIndex;
		internal bool loop, completed;
		internal float trackTime, delay;
		internal TrackEntry next;

		public Animation Animation => animation;
	}

	/// <summary>The tracks of a skeleton: each plays its current animation and then the ones queued after it.</summary>
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		/// <summary>Raised each time an animation reaches its end (every loop of a looping one).</summary>
		public event TrackEntryDelegate Complete;

		/// <summary>The animations that began on the tracks, in order (what the skeleton showed), a repeat not counted again.</summary>
		public readonly List<string> played = new List<string>();

		internal AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		/// <summary>Plays the animation now on the track, in place of the current one and anything queued.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = NewEntry(trackIndex, animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>Queues the animation after the last one on the track; a delay of 0 or less counts from that one's end.</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = NewEntry(trackIndex, animationName, loop);
			var last = trackIndex < tracks.Count ? tracks[trackIndex] : null;
			if (last == null)
			{
				entry.delay = Math.Max(delay, 0f);
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			if (delay <= 0f)
			{
				float duration = last.animation.duration;
				if (duration <= 0f) delay = last.trackTime;
				else if (last.loop) delay += duration * (1 + (int)(last.trackTime / duration));
				else delay += Math.Max(duration, last.trackTime);
			}
			entry.delay = delay;
			last.next = entry;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < tracks.Count) tracks[trackIndex] = null;
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
		{
			var animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
			return new TrackEntry { animation = animation, trackIndex = trackIndex, loop = loop };
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = entry;
			if (played.Count == 0 || played[played.Count - 1] != entry.animation.name) played.Add(entry.animation.name);
		}

		/// <summary>Moves every track on by delta seconds (the skeleton component calls it each frame).</summary>
		internal void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				var entry = tracks[i];
				if (entry == null) continue;
				float d = delta;
				if (entry.delay > 0f)
				{
					entry.delay -= d;
					if (entry.delay > 0f) continue;
					d = -entry.delay;
					entry.delay = 0f;
				}
				float last = entry.trackTime, duration = entry.animation.duration;
				entry.trackTime += d;
				bool complete;
				if (entry.loop) complete = duration <= 0f || (int)(entry.trackTime / duration) > (int)(last / duration);
				else complete = !entry.completed && entry.trackTime >= duration;
				if (complete)
				{
					entry.completed = true;
					UnityPlayer.Guard(() => Complete?.Invoke(entry));
				}
				// A handler may have set another animation; the queue only goes on if the track is still this entry.
				if (i < tracks.Count && tracks[i] == entry && entry.next != null && entry.trackTime >= entry.next.delay)
				{
					var next = entry.next;
					next.trackTime = entry.trackTime - next.delay;
					next.delay = 0f;
					SetCurrent(i, next);
				}
			}
		}
	}
}
