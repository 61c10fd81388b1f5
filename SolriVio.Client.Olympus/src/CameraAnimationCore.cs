/*
 * Maps UI panels to camera animations that run when a panel opens or closes, and hands those
 * animations out as delegates keyed by GUIPanel. Init scans this class's private instance methods
 * for CameraAnimDelegate attributes and binds each one into one of four tables, chosen by its
 * PanelAnimType: smooth or instant appear, smooth or instant disappear. Appear handlers build a
 * camera destination from the panel's GUIAnimationCameraConfig and a focus point, which is the
 * local character, the caller's target or the world origin. Disappear handlers move the camera to
 * a destination the caller supplies. All movement goes through a SmoothFocus component added on
 * demand to the main camera, and for some panels to the character as well.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// Singleton reached through Instance. The lookup tables are created empty in the constructor
	/// and stay empty until Init has run.
	/// </summary>
	public sealed class CameraAnimationCore
	{
		/// <summary>
		/// Only creates the four empty tables. No reflection or scene access happens here, so
		/// building the static instance does not touch the camera, the character or GUI resources.
		/// </summary>
		private CameraAnimationCore()
		{
		     appearDelegates = new Dictionary<GUIPanel, Action<Vector3, Action>>();
		     appearDirectlyDelegates = new Dictionary<GUIPanel, Action<Vector3>>();
		     disappearDelegates = new Dictionary<GUIPanel, Action<CameraTransformInfo, Action>>();
		     disappearDirectlyDelegates = new Dictionary<GUIPanel, Action<CameraTransformInfo>>();
		}
		
		/// <summary>
		/// Built when the type is initialized, so every caller shares the same tables and the same
		/// bound delegates.
		/// </summary>
		private static readonly CameraAnimationCore instance = new CameraAnimationCore();
		public static CameraAnimationCore Instance
		{
			get { return instance; }
		}
		
		/// <summary>
		/// Each table holds at most one handler per panel, bound to this instance, and
		/// registerAnimDelegates is the only code that writes to them. Appear handlers receive a
		/// focus point and a completion callback; disappear handlers receive the camera transform
		/// to return to.
		/// </summary>
		Dictionary<GUIPanel, Action<Vector3 /* focus target */, Action /* to do after animation finish */>> appearDelegates;
		Dictionary<GUIPanel, Action<Vector3 /* focus target */>> appearDirectlyDelegates;
		Dictionary<GUIPanel, Action<CameraTransformInfo /* camera dest transform */, Action /* to do after animation finish */>> disappearDelegates;
		Dictionary<GUIPanel, Action<CameraTransformInfo /* camera dest transform */>> disappearDirectlyDelegates;
		
		/// <summary>
		/// Must run once before any Get...Delegate call: before it, every getter returns null. A
		/// second call re-adds the same keys, which trips the assertions and makes Dictionary.Add
		/// throw.
		/// </summary>
		public void Init()
		{
			registerAnimDelegates();
		}
		
		/// <summary>
		/// Returns null when the panel has no smooth appear handler, so callers must check before
		/// invoking. The lookup does not fall back to the instant variant or to any other table.
		/// </summary>
		public Action<Vector3 /* focus target */, Action /* to do after animation finish */> GetAppearDelegate(GUIPanel guiPanel)
		{
			if(!appearDelegates.ContainsKey(guiPanel))
				return null;
			
			return appearDelegates[guiPanel];
		}
		/// <summary>
		/// Only Pet, CombatFormation, Task and SynthesizeDemonSoul register an instant appear
		/// handler, so every other panel yields null here.
		/// </summary>
		public Action<Vector3 /* focus target */> GetAppearDirectlyDelegate(GUIPanel guiPanel)
		{
			if(!appearDirectlyDelegates.ContainsKey(guiPanel))
				return null;
			
			return appearDirectlyDelegates[guiPanel];
		}
		/// <summary>
		/// Returns null for panels without a smooth disappear entry. MissionReward, for instance,
		/// registers only Appear and DisappearDirectly.
		/// </summary>
		public Action<CameraTransformInfo /* camera dest transform */, Action /* to do after animation finish */> GetDisappearDelegate(GUIPanel guiPanel)
		{
			if(!disappearDelegates.ContainsKey(guiPanel))
				return null;
			
			return disappearDelegates[guiPanel];
		}
		/// <summary>
		/// Instant-disappear lookup; it returns null when no handler is registered for the panel.
		/// </summary>
		public Action<CameraTransformInfo /* camera dest transform */> GetDisappearDirectlyDelegate(GUIPanel guiPanel)
		{
			if(!disappearDirectlyDelegates.ContainsKey(guiPanel))
				return null;
			
			return disappearDirectlyDelegates[guiPanel];
		}
		
		
		/// <summary>
		/// Snaps the main camera straight to the given transform, with no duration and no
		/// completion callback. It needs no panel and does not touch the character.
		/// </summary>
		public void UnfocusOnDirectly(CameraTransformInfo cameraDestTransform)	// 镜头瞬间复位
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
		/// <summary>
		/// Reads the camera settings (angles, distance, offsets, duation) from the
		/// GUIAnimationCameraConfig component on the panel's GUIBehaviour. The assertion covers
		/// only a missing behaviour: a missing config component comes back as null, and callers
		/// dereference it at once, so each panel routed through here needs that component.
		/// </summary>
		private GUIAnimationCameraConfig getConfig(GUIPanel guiPanel)
		{
			GUIBehaviour com = GUIResource.GetGUIBehaviour(guiPanel);
			OlympusDebug.Assert(com != null);
			GUIAnimationCameraConfig config = com.GetComponent<GUIAnimationCameraConfig>();
			
			return config;
		}
		
		// 默认的界面动画方式 -- 摄像机以角色为中心
		private void defaultPanelAppear(GUIPanel guiPanel, Action todo)
		{
			// The default path takes no focus target at all. Wrappers such as petPanelAppear
			// discard theirs, and the character's position at call time is used instead.
			GameObject myCharacter = CharacterManager.Instance.MyCharacter;
			focusOn(myCharacter.transform.position, getConfig(guiPanel), todo);	// 以英雄为聚焦目标，基于界面配置生成摄像机参数
		}
		
		/// <summary>
		/// Same destination as defaultPanelAppear, but the camera jumps there in one step. The
		/// character rotation inside focusOn still runs over config.duation when the current panel
		/// requires it.
		/// </summary>
		private void defaultPanelAppearDirectly(GUIPanel guiPanel)
		{
			GameObject myCharacter = CharacterManager.Instance.MyCharacter;
			focusOnDirectly(myCharacter.transform.position, getConfig(guiPanel));	// 以英雄为聚焦目标，基于界面配置生成摄像机参数
		}
		
		/// <summary>
		/// The return destination comes from the caller; only the transition length is read from
		/// the panel's config.
		/// </summary>
		private void defaultPanelDisappear(GUIPanel guiPanel, CameraTransformInfo cameraDestTransform, Action todo)
		{
			unfocusOn(cameraDestTransform, getConfig(guiPanel).duation, todo);
		}
		
		/// <summary>
		/// Needs no panel, because an instant move has no duration to read from config.
		/// </summary>
		private void defaultPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
		private void focusOn(Vector3 focusTarget, GUIAnimationCameraConfig config, Action todo)
		{
			focusOn(CameraFocusMode.Smoothly, focusTarget, config, todo);
		}
		
		/// <summary>
		/// Passes a null callback, since the Directly branch never uses one.
		/// </summary>
		private void focusOnDirectly(Vector3 focusTarget, GUIAnimationCameraConfig config)
		{
			focusOn(CameraFocusMode.Directly, focusTarget, config, null);
		}
		
		/// <summary>
		/// Computes the camera destination, starts the camera move, then turns the character toward
		/// where the camera will end up rather than where it is now. Both steps use config.duation,
		/// so they progress together. In Directly mode the camera jumps while the character still
		/// turns over that duration.
		/// </summary>
		private void focusOn(CameraFocusMode focusMode, Vector3 focusTarget, GUIAnimationCameraConfig config, Action todo)	// 相机聚焦于某个目标
		{
			CameraTransformInfo cameraDestTransform = GetCameraDestStatus(focusTarget, config);
			
			// 聚焦
			focusOn(focusMode, cameraDestTransform, config.duation, todo);	// 相机聚焦行为：从当前位置向聚焦目标过渡
			
			// 角色朝向
			rotateCharacterTowardsCamera(cameraDestTransform, config.duation);
		}
		
		// 只有面板动画时才需要朝向摄像机
		private void rotateCharacterTowardsCamera(CameraTransformInfo cameraDestTransform, float duration)
		{
			// The check uses whichever panel GUIManager reports as current at call time, not the
			// panel whose config produced the destination.
			GUIPanel currentPanel = GUIManager.Instance.CurrentPanel;
			
			bool needRotate = currentPanel == GUIPanel.Pet	// 宠物面板：角色朝向摄像机
				|| currentPanel == GUIPanel.Task
				|| currentPanel == GUIPanel.MissionReward;	// 爬塔奖励界面：通过任务界面调起
			
			if(needRotate)
			{
				GameObject character = CharacterManager.Instance.MyCharacter;
				
				Quaternion startRotation = character.transform.rotation;
				// Direction from the character to the camera's destination. Zeroing y keeps it
				// horizontal, so the character only yaws and never tilts toward a raised camera.
				Vector3 characterTowardsCameraDir = cameraDestTransform.Position - character.transform.position;
				characterTowardsCameraDir.y = 0;
				// Assigning forward snaps the transform to the new facing only so that it can be
				// read back as the end rotation. The start rotation was captured beforehand, so
				// the SmoothFocus call below can blend from the old facing to the new one.
				character.transform.forward = characterTowardsCameraDir;	// 和相机朝向一致
				Quaternion endRotation = Quaternion.Euler(character.transform.eulerAngles);
				
				// 朝向角色平滑旋转
				SmoothFocus smoothFocus = character.GetComponent<SmoothFocus>();
				if(smoothFocus == null)
					smoothFocus = character.AddComponent<SmoothFocus>();
				// The same position is passed as both start and end, so only rotation is animated,
				// and no completion callback is given.
				smoothFocus.FocusTarget(character.transform.position, startRotation, character.transform.position, endRotation, duration, null);
			}
		}
		
		private void focusOn(CameraFocusMode focusMode, CameraTransformInfo cameraDestTransform, float duration, Action todo)	// 相机聚焦于某个目标
		{
			// Camera.main is looked up on every call, so all panels drive the same camera and
			// share one SmoothFocus component on it.
			Camera camera = Camera.main;	// 默认把主摄像机的行为按指示修改
			Transform cameraTransform = camera.transform;
			
			// Reading the live pose means each transition starts from wherever the camera is at
			// this moment.
			Vector3 oriPosition = cameraTransform.position;
			Quaternion oriRotation = cameraTransform.rotation;
			
			SmoothFocus smoothFocus = camera.transform.GetComponent<SmoothFocus>();	// 获取相机上的焦点聚焦组件，将聚焦行为交给这个组件
			// Added on first use and reused on every later call.
			if(smoothFocus == null)
				smoothFocus = camera.transform.gameObject.AddComponent<SmoothFocus>();
			
			if(focusMode == CameraFocusMode.Smoothly)
			{
				smoothFocus.FocusTarget(oriPosition, oriRotation, cameraDestTransform.Position, cameraDestTransform.Rotation, duration, todo);
			}
			else if(focusMode == CameraFocusMode.Directly)
			{
				smoothFocus.FocusDirectly(oriPosition, oriRotation, cameraDestTransform.Position, cameraDestTransform.Rotation);
			}
		}
		
		private void unfocusOn(CameraTransformInfo cameraDestTransform, float duration, Action todo)
		{
			// A disappear is the same transition as a focus, aimed at a destination the caller
			// supplies. No character rotation happens on this path.
			focusOn(CameraFocusMode.Smoothly, cameraDestTransform, duration, todo);	// 相机过度到指定位置，就是聚焦过程
		}
		
		private void unfocusOnDirectly(CameraTransformInfo cameraDestTransform)
		{
			// The zero duration and null callback are never read, because the Directly branch
			// ignores both.
			focusOn(CameraFocusMode.Directly, cameraDestTransform, 0, null);	// 相机瞬间复位
		}
		
		// 界面生起，近乎垂直正对角色脸部，对角色做聚焦
		// 摄像机朝向与角色朝向一致
		public CameraTransformInfo GetCameraDestStatus(Vector3 focusTarget, GUIAnimationCameraConfig config)
		{
			// LookRotation(Vector3.forward) is the identity rotation, so rot is simply the
			// config's pitch and yaw with zero roll.
			Vector3 camFront = Vector3.forward;
			Quaternion rot = Quaternion.Euler(config.pitchAngle, config.yawAngle, 0) * Quaternion.LookRotation(camFront);
			
			// The camera is pulled back distance units along its own forward axis from the target,
			// then shifted by the offsets along world axes, not camera axes. Example: target
			// (1,0,2), pitch 0, yaw 90, distance 5 and all offsets 0 give rot*forward = (1,0,0),
			// so the camera sits at (-4,0,2) looking along +X at the target.
			Vector3 destPos = focusTarget - rot * Vector3.forward * config.distance
				+ new Vector3(config.leftRightOffset, config.upDownOffset, config.frontBackOffset);
			
			CameraTransformInfo info = new CameraTransformInfo
			{
				Position = destPos,
				Rotation = rot
			};
			
			return info;
		}
		
	    /// <summary>
	    /// Init binds each tagged method into the table named by its PanelAnimType, under its
	    /// panel. The parameter list must match that table's delegate type exactly, or
	    /// Delegate.CreateDelegate throws during Init.
	    /// </summary>
	    [CameraAnimDelegate(GUIPanel.MissionReward, PanelAnimType.Appear)]
	    private void missionRewardPanelAppear(Vector3 focusTarget, Action todo)
		{
			defaultPanelAppear(GUIPanel.MissionReward, todo);
		}

	    [CameraAnimDelegate(GUIPanel.MissionReward, PanelAnimType.DisappearDirectly)]
	    private void missionRewardPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			defaultPanelDisappearDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.Divinity, PanelAnimType.Appear)]
	    private void divinityPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Divinity);
			
			// Keeps the camera at its current position and replaces only its pitch with
			// config.pitchAngle, leaving yaw and roll unchanged. Distance, offsets and focusTarget
			// are not used, and since this calls the transform overload of focusOn, the character
			// is not rotated.
			Vector3 originEulerAngles = Camera.main.transform.eulerAngles; 
			originEulerAngles.x = config.pitchAngle;
			var oriRotation = Quaternion.Euler(originEulerAngles);	// 调整摄像机视角角度
			
			var cameraDestTransform = new CameraTransformInfo
			{
				Position = Camera.main.transform.position,
				Rotation = oriRotation,
			};
			
			focusOn(CameraFocusMode.Smoothly, cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Divinity, PanelAnimType.Disappear)]
	    private void divinityPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			// Same transition that defaultPanelDisappear would produce for this panel, written out
			// inline.
			unfocusOn(cameraDestTransform, getConfig(GUIPanel.Divinity).duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Divinity, PanelAnimType.DisappearDirectly)]
	    private void divinityPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.Goddess, PanelAnimType.Appear)]
	    private void goddessPanelAppear(Vector3 focusTarget, Action todo)
		{
			defaultPanelAppear(GUIPanel.Goddess, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Goddess, PanelAnimType.Disappear)]
	    private void goddessPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			defaultPanelDisappear(GUIPanel.Goddess, cameraDestTransform, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Goddess, PanelAnimType.DisappearDirectly)]
	    private void goddessPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			defaultPanelDisappearDirectly(cameraDestTransform);
		}
		
	    /// <summary>
	    /// When GUIManager reports Pet as the current panel, this appear also turns the character
	    /// toward the camera destination.
	    /// </summary>
	    [CameraAnimDelegate(GUIPanel.Pet, PanelAnimType.Appear)]
	    private void petPanelAppear(Vector3 focusTarget, Action todo)
		{
			defaultPanelAppear(GUIPanel.Pet, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Pet, PanelAnimType.AppearDirectly)]
	    private void petPanelAppearDirectly(Vector3 focusTarget)
		{
			defaultPanelAppearDirectly(GUIPanel.Pet);
		}
		
	    [CameraAnimDelegate(GUIPanel.Pet, PanelAnimType.Disappear)]
	    private void petPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			defaultPanelDisappear(GUIPanel.Pet, cameraDestTransform, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Pet, PanelAnimType.DisappearDirectly)]
	    private void petPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			defaultPanelDisappearDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.CombatFormation, PanelAnimType.Appear)]
	    private void combatFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			defaultPanelAppear(GUIPanel.CombatFormation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.CombatFormation, PanelAnimType.AppearDirectly)]
	    private void combatFormationPanelAppearDirectly(Vector3 focusTarget)
		{
			defaultPanelAppearDirectly(GUIPanel.CombatFormation);
		}
		
	    [CameraAnimDelegate(GUIPanel.CombatFormation, PanelAnimType.Disappear)]
	    private void combatFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			defaultPanelDisappear(GUIPanel.CombatFormation, cameraDestTransform, todo);
		}

	    [CameraAnimDelegate(GUIPanel.CombatFormation, PanelAnimType.DisappearDirectly)]
	    private void combatFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			defaultPanelDisappearDirectly(cameraDestTransform);
		}
		
	    /// <summary>
	    /// TitanFormation has no instant appear entry, so GetAppearDirectlyDelegate returns null
	    /// for it.
	    /// </summary>
	    [CameraAnimDelegate(GUIPanel.TitanFormation, PanelAnimType.Appear)]
	    private void titanFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			defaultPanelAppear(GUIPanel.TitanFormation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.TitanFormation, PanelAnimType.Disappear)]
	    private void titanFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			defaultPanelDisappear(GUIPanel.TitanFormation, cameraDestTransform, todo);
		}

	    [CameraAnimDelegate(GUIPanel.TitanFormation, PanelAnimType.DisappearDirectly)]
	    private void titanFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			defaultPanelDisappearDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.SlaveGuardFormation, PanelAnimType.Appear)]
	    private void slaveGuardFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SlaveGuardFormation);
			// Unlike the default path, this aims at the focusTarget supplied by the caller rather
			// than at the character.
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.SlaveGuardFormation, PanelAnimType.Disappear)]
	    private void slaveGuardFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SlaveGuardFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.SlaveGuardFormation, PanelAnimType.DisappearDirectly)]
	    private void slaveGuardFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.PVPGuardFormation, PanelAnimType.Appear)]
	    private void pvpGuardFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.PVPGuardFormation);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.PVPGuardFormation, PanelAnimType.Disappear)]
	    private void pvpGuardFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.PVPGuardFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.PVPGuardFormation, PanelAnimType.DisappearDirectly)]
	    private void pvpGuardFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.SlaveFormation, PanelAnimType.Appear)]
	    private void slaveFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SlaveFormation);
			focusOn(Vector3.zero, config, todo);	// 止兄阵法监测到的NPC与服务器检测的NPC位置存在差异，暂时将摄像机固定观察[0，0，0]点
		}

	    [CameraAnimDelegate(GUIPanel.SlaveFormation, PanelAnimType.Disappear)]
	    private void slaveFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			// Reads duation from the same panel config as the appear, so both directions last
			// equally long unless the config changes in between.
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SlaveFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.SlaveFormation, PanelAnimType.DisappearDirectly)]
	    private void slaveFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.ArenaFormation, PanelAnimType.Appear)]
	    private void arenaFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.ArenaFormation);
			focusOn(Vector3.zero, config, todo);	// 止兄阵法监测到的NPC与服务器检测的NPC位置存在差异，暂时将摄像机固定观察[0，0，0]点
		}

	    [CameraAnimDelegate(GUIPanel.ArenaFormation, PanelAnimType.Disappear)]
	    private void arenaFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.ArenaFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.ArenaFormation, PanelAnimType.DisappearDirectly)]
	    private void arenaFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.SanctuaryFormation, PanelAnimType.Appear)]
	    private void sanctuaryFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SanctuaryFormation);
			focusOn(Vector3.zero, config, todo);	// 止兄阵法监测到的NPC与服务器检测的NPC位置存在差异，暂时将摄像机固定观察[0，0，0]点
		}

	    [CameraAnimDelegate(GUIPanel.SanctuaryFormation, PanelAnimType.Disappear)]
	    private void sanctuaryFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SanctuaryFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.SanctuaryFormation, PanelAnimType.DisappearDirectly)]
	    private void sanctuaryFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.SanctuaryGuardFormation, PanelAnimType.Appear)]
	    private void sanctuaryGuardFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SanctuaryGuardFormation);
			focusOn(Vector3.zero, config, todo);	// 止兄阵法监测到的NPC与服务器检测的NPC位置存在差异，暂时将摄像机固定观察[0，0，0]点
		}

		
	    [CameraAnimDelegate(GUIPanel.SanctuaryGuardFormation, PanelAnimType.Disappear)]
	    private void sanctuaryGuardFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SanctuaryGuardFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

		
	    [CameraAnimDelegate(GUIPanel.SanctuaryGuardFormation, PanelAnimType.DisappearDirectly)]
	    private void sanctuaryGuardFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.TrialSiteFormation, PanelAnimType.Appear)]
	    private void trialSiteFormationPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.TrialSiteFormation);
			focusOn(Vector3.zero, config, todo);	// 止兄阵法监测到的NPC与服务器检测的NPC位置存在差异，暂时将摄像机固定观察[0，0，0]点
		}

	    [CameraAnimDelegate(GUIPanel.TrialSiteFormation, PanelAnimType.Disappear)]
	    private void trialSiteFormationPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.TrialSiteFormation);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.TrialSiteFormation, PanelAnimType.DisappearDirectly)]
	    private void trialSiteFormationPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    /// <summary>
	    /// Task declares two overloads named taskPanelAppear. Registration goes by attribute and
	    /// delegate type, not by name, so each overload lands in its own table.
	    /// </summary>
	    [CameraAnimDelegate(GUIPanel.Task, PanelAnimType.Appear)]
	    private void taskPanelAppear(Vector3 focusTarget, Action todo)
		{
			defaultPanelAppear(GUIPanel.Task, todo);
		}
		
	    [CameraAnimDelegate(GUIPanel.Task, PanelAnimType.AppearDirectly)]
	    private void taskPanelAppear(Vector3 focusTarget)
		{
			defaultPanelAppearDirectly(GUIPanel.Task);
		}

	    [CameraAnimDelegate(GUIPanel.Task, PanelAnimType.Disappear)]
	    private void taskPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			defaultPanelDisappear(GUIPanel.Task, cameraDestTransform, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Task, PanelAnimType.DisappearDirectly)]
	    private void taskPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			defaultPanelDisappearDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.SynthesizeDemonSoul, PanelAnimType.Appear)]
	    private void synthesizeDemonSoulPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SynthesizeDemonSoul);
			focusOn(focusTarget, config, todo);
		}
		
	    [CameraAnimDelegate(GUIPanel.SynthesizeDemonSoul, PanelAnimType.AppearDirectly)]
	    private void synthesizeDemonSoulPanelAppear(Vector3 focusTarget)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SynthesizeDemonSoul);
			// The camera jumps to the caller's target, but focusOn still calls
			// rotateCharacterTowardsCamera, so the character may turn over config.duation.
			focusOnDirectly(focusTarget, config);
		}

	    [CameraAnimDelegate(GUIPanel.SynthesizeDemonSoul, PanelAnimType.Disappear)]
	    private void synthesizeDemonSoulPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.SynthesizeDemonSoul);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.SynthesizeDemonSoul, PanelAnimType.DisappearDirectly)]
	    private void synthesizeDemonSoulPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.Equipment, PanelAnimType.Appear)]
	    private void equipmentPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Equipment);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Equipment, PanelAnimType.Disappear)]
	    private void equipmentPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Equipment);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Equipment, PanelAnimType.DisappearDirectly)]
	    private void equipmentPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.Exchange, PanelAnimType.Appear)]
	    private void exchangePanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Exchange);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Exchange, PanelAnimType.Disappear)]
	    private void exchangePanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Exchange);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Exchange, PanelAnimType.DisappearDirectly)]
	    private void exchangePanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.Conjure, PanelAnimType.Appear)]
	    private void conjurePanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Conjure);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Conjure, PanelAnimType.Disappear)]
	    private void conjurePanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Conjure);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Conjure, PanelAnimType.DisappearDirectly)]
	    private void conjurePanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.PVP, PanelAnimType.Appear)]
	    private void pvpPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.PVP);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.PVP, PanelAnimType.Disappear)]
	    private void pvpPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.PVP);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.PVP, PanelAnimType.DisappearDirectly)]
	    private void pvpPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.Adventure, PanelAnimType.Appear)]
	    private void adventurePanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Adventure);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Adventure, PanelAnimType.Disappear)]
	    private void adventurePanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.Adventure);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.Adventure, PanelAnimType.DisappearDirectly)]
	    private void adventurePanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
	    [CameraAnimDelegate(GUIPanel.NPCLock, PanelAnimType.Appear)]
	    private void npcLockPanelAppear(Vector3 focusTarget, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.NPCLock);
			focusOn(focusTarget, config, todo);
		}

	    [CameraAnimDelegate(GUIPanel.NPCLock, PanelAnimType.Disappear)]
	    private void npcLockPanelDisappear(CameraTransformInfo cameraDestTransform, Action todo)
		{
			GUIAnimationCameraConfig config = getConfig(GUIPanel.NPCLock);
			unfocusOn(cameraDestTransform, config.duation, todo);
		}

	    [CameraAnimDelegate(GUIPanel.NPCLock, PanelAnimType.DisappearDirectly)]
	    private void npcLOCKPanelDisappearDirectly(CameraTransformInfo cameraDestTransform)
		{
			unfocusOnDirectly(cameraDestTransform);
		}
		
		private void registerAnimDelegates()
		{
			// DeclaredOnly with NonPublic and Instance limits the scan to this class's own private
			// instance methods. A public or static method carrying the attribute would not be
			// found.
			MethodInfo[] methods = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			foreach(var method in methods)
			{
				// Methods without the attribute, such as the focusOn helpers, are skipped.
				var att = Attribute.GetCustomAttribute(method, typeof(CameraAnimDelegateAttribute)) as CameraAnimDelegateAttribute;
				if(att == null)
					continue;

				// A PanelAnimType value other than these four matches no case and is ignored.
				switch(att.PanelAnimType)
				{
					case PanelAnimType.Appear:
					{
						// The assertion flags a second handler for the same panel and type.
						// Dictionary.Add below also throws ArgumentException on a duplicate key.
						OlympusDebug.Assert(!appearDelegates.ContainsKey(att.GuiPanel));

						// Binding to this makes the delegate call the private method on the
						// singleton. A signature that does not match Action<Vector3, Action> makes
						// CreateDelegate throw ArgumentException.
						var dele = (Action<Vector3, Action>)Delegate.CreateDelegate(typeof(Action<Vector3, Action>), this, method);
						appearDelegates.Add(att.GuiPanel, dele);
						break;
					}
					case PanelAnimType.AppearDirectly:
					{
						OlympusDebug.Assert(!appearDirectlyDelegates.ContainsKey(att.GuiPanel));
						
						// The instant appear handler must take only the focus point.
						var dele = (Action<Vector3>)Delegate.CreateDelegate(typeof(Action<Vector3>), this, method);
						appearDirectlyDelegates.Add(att.GuiPanel, dele);
						break;
					}
					case PanelAnimType.Disappear:
					{
						OlympusDebug.Assert(!disappearDelegates.ContainsKey(att.GuiPanel));
						
						// The disappear handler must take the destination transform and a
						// completion callback.
						var dele = (Action<CameraTransformInfo, Action>)Delegate.CreateDelegate(typeof(Action<CameraTransformInfo, Action>), this, method);
						disappearDelegates.Add(att.GuiPanel, dele);
						break;
					}
					case PanelAnimType.DisappearDirectly:
					{
						OlympusDebug.Assert(!disappearDirectlyDelegates.ContainsKey(att.GuiPanel));
						
						// The instant disappear handler must take only the destination transform.
						var dele = (Action<CameraTransformInfo>)Delegate.CreateDelegate(typeof(Action<CameraTransformInfo>), this, method);
						disappearDirectlyDelegates.Add(att.GuiPanel, dele);
						break;
					}
				}
			}
		}
	}
}
