/*
 * Moves an effect along a straight line between two transforms while its legacy Animation plays.
 * SetStartEnd finds the start point from per-name settings (child path and local offset) and the
 * end point from a shared child path. setLine then sets the travel time from Speed or, when Speed
 * is zero, from the clip length. Update turns the object toward the end once the clip runs and
 * lerps it there; on arrival it stops the clip and plays one with an _End suffix if it exists.
 * LateUpdate restarts the clip during the move and clears the state once the time is up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class EffectLineMove : MonoBehaviour
	{

		// fields const
		private const string START_POINT_NAME = "_StartPoint_";
		private const string END_POINT_NAME   = "_EndPoint_";

		// fields
		[HideInInspector]
		[SerializeField]
		private
			List<string>            startNames = new List<string>();
		[SerializeField]
		[HideInInspector]
		private
			List<string>            startPaths = new List<string>();
		[HideInInspector]
		[SerializeField]
		private
			List<Vector3>           startOffsets = new List<Vector3>();
		[HideInInspector]
		[SerializeField]
		private
			string                  endPath;
		[HideInInspector]
		[SerializeField]
		private
			Vector3                 endOffset;
		[NonSerialized]
		private
			Dictionary<string, MoveInfo> name2MoveInfos;
		[NonSerialized]
		private
			Vector3                 start;
		[NonSerialized]
		private
			Vector3                 end;
		[NonSerialized]
		private
			float                   totalTime;
		[NonSerialized]
		private
			float                   elapsedTime;
		[NonSerialized]
		private
			bool                    inPlaying;
		[NonSerialized]
		private
			string                  aniName;
		public
			float                   Speed;

		// properties
		public bool                        EndAnimationPlayed { get; private set; }
		public Dictionary<string, MoveInfo> Name2MoveInfos     { get { return this.name2MoveInfos; } }

		public void Awake()
		{
			this.buildConfig();
			this.start = Vector3.zero;
			this.end = Vector3.zero;
			this.totalTime = 0;
			this.elapsedTime = 0;
			this.inPlaying = false;
			this.EndAnimationPlayed = false;
			// An Animation component with a default clip is needed here; that clip's name serves
			// as the main animation state.
			this.aniName = this.animation.clip.name;
		}

		// proc
		public void Update()
		{
			// Nothing moves until SetStartEnd has set a nonzero travel time.
			if (this.totalTime <= 1e-06f)
				return;

			if (!this.inPlaying)
			{
				if (!this.animation[this.aniName].enabled)
					return;

				// Aims from the start point toward the end, then puts the current position back,
				// so only the rotation changes.
				Vector3 selfPos = this.transform.position;
				this.transform.position = this.start;
				this.transform.localRotation = Quaternion.identity;
				this.transform.LookAt(this.end);
				this.transform.position = selfPos;
				this.inPlaying = true;
			}
			this.elapsedTime += Time.deltaTime;
			// Example: a 12 unit line at Speed 4 takes 3 s, so after 1.5 s the object is halfway.
			// Vector3.Lerp clamps factors past 1, holding the object at the end.
			float lerp = this.elapsedTime / this.totalTime;
			this.transform.position = Vector3.Lerp(this.start, this.end, lerp);

			// In the frame lerp reaches 1, LateUpdate then resets elapsedTime and inPlaying, so
			// this runs once per arrival.
			if (lerp >= 1f && this.inPlaying)
			{
				this.animation.Stop();
				string endAni = string.Format("{0}_End", this.aniName);
				if (this.animation.GetClip(endAni) != null)
				{
					this.animation.Play(endAni);
					this.EndAnimationPlayed = true;
				}
			}
		}

		public void LateUpdate()
		{
			if (this.totalTime <= 1e-06f)
				return;

			if (!this.animation.isPlaying && !this.inPlaying)
				return;

			if (this.elapsedTime >= this.totalTime)
			{
				this.elapsedTime = 0;
				this.inPlaying = false;
				return;
			}

			// Restarts the default clip if it ended before the object arrived.
			if (!this.animation.isPlaying)
				this.animation.Play();

			if (!this.inPlaying && this.animation[this.aniName].enabled)
			{
				Vector3 selfPos = this.transform.position;
				this.transform.position = this.start;
				this.transform.localRotation = Quaternion.identity;
				this.transform.LookAt(this.end);
				this.transform.position = selfPos;
				this.inPlaying = true;
			}
		}

		public void SetStartEnd(Transform startTrans, Transform endTrans, bool extendEnd)
		{
			// Settings are looked up by the start transform's name. Unknown names fall back to the
			// transform itself with no offset.
			MoveInfo info = this.getMoveInfo(startTrans.name);

			Transform startPoint = this.getPointParent(startTrans, info.startPath);
			Transform endPoint   = this.getPointParent(endTrans, this.endPath);
			// The start offset is applied in the start point's local space, while the end point's
			// position is used as is.
			Vector3 newStart     = startPoint.TransformPoint(info.startOffset);
			Vector3 newEnd       = endPoint.position;
			// If start and end coincide, normalized is zero and the end stays put.
			if (extendEnd)
			{
				newEnd += (newEnd - newStart).normalized * 6; // Extend 6 meters.
			}
			this.transform.position = newStart;
			this.setLine(startTrans, newStart, newEnd);
		}

		public void SetStartEnd(Transform startTrans, Transform endTrans)
		{
			this.SetStartEnd(startTrans, endTrans, false);
		}

		#region private methods
		// private methods
		private void buildConfig()
		{
			this.name2MoveInfos = new Dictionary<string, MoveInfo>();

			// The three serialized lists are matched by index, so startPaths and startOffsets must
			// be at least as long as startNames. A repeated name keeps the last entry's settings.
			for (int i = 0; i < this.startNames.Count; ++i)
			{
				string  name = this.startNames[i];
				MoveInfo info = new MoveInfo();
				info.startPath = this.startPaths[i];
				info.startOffset = this.startOffsets[i];
				if (!this.name2MoveInfos.ContainsKey(name))
					this.name2MoveInfos.Add(name, info);
				else
					this.name2MoveInfos[name] = info;
			}
		}

		private void setLine(Transform startTrans, Vector3 worldStart, Vector3 worldEnd)
		{
			this.start = worldStart;
			this.end = worldEnd;

			if (this.Speed > 1e-06f)
				this.totalTime = (this.end - this.start).magnitude / this.Speed;
			else
				this.totalTime = this.animation.clip.length;
		}

		Transform getPointParent(Transform obj, string name)
		{
			// An empty path means the object itself, and a name matching no descendant also falls
			// back to it. Otherwise the first transform with that name in GetComponentsInChildren
			// order wins, the object itself included.
			if (name == string.Empty)
				return obj;

			var transforms = obj.GetComponentsInChildren<Transform>(true);
			foreach (var trans in transforms)
			{
				if (trans.name == name)
					return trans;
			}
			return obj;
		}

		MoveInfo getMoveInfo(string startName)
		{
			if (!this.name2MoveInfos.ContainsKey(startName))
			{
				MoveInfo info = new MoveInfo();
				info.startPath = string.Empty;
				info.startOffset = Vector3.zero;

				return info;
			}
			return this.name2MoveInfos[startName];
		}
		#endregion

		#region structure
		public struct MoveInfo
		{
			public string startPath;
			public Vector3 startOffset;
		}
		#endregion
		
	}

}
