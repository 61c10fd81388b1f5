/*
 * Moves a character across a grid of scene cells. It tracks which cell the character stands on,
 * turns a click on a cell into a breadth-first path over the cell graph, and passes the cells'
 * top-centre positions to CharacterBehaviour as move targets. A walk stops short of cells with an
 * active event or monster and stops at a teleporter cell. Each arrival at a cell centre pops the
 * head of currentPath and notifies listeners. While CombatStep is not -1, clicks and resumed walks
 * are ignored until HandleCombatEnded resets it. LateUpdate does nothing until Init has supplied a
 * character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using Vector3 = UnityEngine.Vector3;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 角色移动的类，包含了格子识别和遇怪
    /// </summary>
    public class MissionDungeonMovement : MonoBehaviour
	{
	    /// <summary>
	    /// Awake asserts that only one instance exists and stores the latest one here.
	    /// </summary>
	    private static MissionDungeonMovement instance = null;
	    public static MissionDungeonMovement Instance {
		    get { return MissionDungeonMovement.instance; }
	    }

    	/// <summary>
    	/// Step ids come from sceneConfig.steps, with -1 meaning none. currentPath holds the step
    	/// ids still to be walked, head first.
    	/// </summary>
    	int targetStep;
    	int currentStep;
        List<int> currentPath;
    	Collider currentCollider;
    	GameObject character;
    	CharacterBehaviour characterBehaviour;

    	GridSceneConfig sceneConfig;

    	///NPC的集合
    	List<GameObject> npcs;

    	bool isForceStoped;

		//战斗中格子ID
		public int CombatStep { get; private set; }

    	void Awake()
    	{
    	    OlympusDebug.Assert (instance == null);
    	    instance = this;

    	    CombatStep = -1;
    		targetStep = -1;
    		currentStep = -1;
    	    currentPath = new List<int>();
    		currentCollider = null;
			
    		sceneConfig = gameObject.GetComponentInChildren<GridSceneConfig>();
    	    npcs = new List<GameObject>();
    	    GameObjectRef refs = this.GetComponent<GameObjectRef>();
		    if(refs != null)
		    {
		        // Collects every referenced object whose name contains NPC, so LateUpdate can
		        // ignore clicks on them.
		        foreach (string str in refs.Names)
		        {
		            if (str.Contains("NPC"))
		            {
		                GameObject go = refs[str];
		                if (go == null)
		                {
		                    // Falls back to the Refs entry at the name's position when the indexer
		                    // yields null.
		                    go = refs.Refs[Array.IndexOf(refs.Names, str)];
		                }
		                npcs.Add(go);
		            }
		        }
		    }
    	}
		
    	public event Action<int> OnCurrentStepChanged;
		public event Action<int> OnTargetStepChanged;
		public event Action<int> OnGridCellCenterReached;
		public event Action<int> OnMeetMonster;
        public event Action<int> OnMeetEvent;
    	void OnEnable()
	    {
		    // On the first enable characterBehaviour is still null; Init subscribes when it runs
		    // while enabled, and RefreshCharacter and later re-enables also add the handler.
		    if (characterBehaviour != null) {
			    characterBehaviour.OnTargetReached += handleGridCellCenterReached;
		    }
	    }
        void OnDisable()
	    {
		    if (characterBehaviour != null) {
			    characterBehaviour.OnTargetReached -= handleGridCellCenterReached;
		    }
	    }
		public void Init(GameObject theChar)
		{
			character = theChar;
			characterBehaviour = character.GetComponent<CharacterBehaviour>();
			// Removing the handler before adding it keeps a repeated Init from subscribing twice.
			if (characterBehaviour != null && isActiveAndEnabled) {
				characterBehaviour.OnTargetReached -= handleGridCellCenterReached;
				characterBehaviour.OnTargetReached += handleGridCellCenterReached;
			}
			currentStep = getCurrentStep();
		}

		/// <summary>
		/// The character maybe changed occasionally.
		/// </summary>
		public void RefreshCharacter(GameObject newChar)
		{
			if (character == newChar) {
				return;
			}

			character = newChar;
			characterBehaviour = character.GetComponent<CharacterBehaviour>();
			if (characterBehaviour != null) {
				// Subscribes to the new character whether or not this component is currently
				// enabled.
				characterBehaviour.OnTargetReached += handleGridCellCenterReached;
			}
		}

		public void LateUpdate()
		{
			if (characterBehaviour == null) {
				return;
			}

			if (isForceStoped) {
				return;
			}
			
			// The current cell is re-read only while the character is running or the cell is still
			// unknown, so an idle character's step is not recomputed every frame.
			if (currentStep == -1 || characterBehaviour.CurrentMoveState == CharacterMoveState.Running) {
			    updateCurrentStep ();
			}
			
			// 战斗中不能处理和自动游走  
			if (CombatStep != -1) {
				return;
			}

			// A target still pending while the character is in the Init move state is resumed
			// here, for example after a fight the attacker won or left.
			if (characterBehaviour.CurrentMoveState == CharacterMoveState.Init && targetStep != -1) {
				walkCharacterToTarget ();
				return;
			}
            //移动中点击NPC处理
            if(UICamera.hoveredObject == null)
            {
                return;
            }
            // Clicks are ignored over CustomUI-layer objects and NPCs, and are handled only while
            // the left button is held.
            if(UICamera.hoveredObject.layer == LayerMask.NameToLayer("CustomUI")){
                return;
            }
            if (npcs.IndexOf(UICamera.hoveredObject)!= -1)
            {
                return;
            }
            if (!Input.GetMouseButton(0))
            {
                return;
            }
			bool picked = false;
			foreach (var step in sceneConfig.steps) {
				GameObject gridCell = sceneConfig.StepToGridCell[step];
				// Matches the last UI-camera hit against each cell's hierarchy. Clicking the
				// current cell while not running, or clicking the existing target, does nothing.
				if (UICamera.lastHit.collider.transform.IsChildOf(gridCell.transform)) {
					if (currentStep == step && characterBehaviour.CurrentMoveState != CharacterMoveState.Running) {
						return ;
					}
					if (targetStep == step) {
						return ;
					}
					targetStep = step ;
					picked = true;
					break ;
				} 
			}
			
			if (picked && targetStep != -1) {
				if (OnTargetStepChanged != null) {
					OnTargetStepChanged(targetStep) ;
				}
				
				walkCharacterToTarget();
			}
		}

		//设置战斗的格子Id
		public void SetCombatStep(int step)
		{
			CombatStep = step;
		}
		
		// 战斗中遇怪不能执行自动游走 
		public void HandleCombatEnded(CombatSource source, CombatResult result)
		{
		    // Clearing CombatStep lets LateUpdate act again. The target survives only when the
		    // attacker won or left, so the walk continues.
		    CombatStep = -1;

			//战斗胜利时，自动游走被逃跑打断
		    if (result != CombatResult.AttackerWin && result != CombatResult.AttackerLeave)
		    {
		        ClearTarget();
		    }
	    }
		
		public void ClearTarget()
		{
			targetStep = -1;
		}
		
		public void SetIsForceStoped(bool isStoped)
		{
			isForceStoped = isStoped;
		}
		
		public void JumpToStep(int targetStep)
		{
			// Sets the cell without moving the character or raising OnCurrentStepChanged, and
			// drops any pending target.
			currentStep = targetStep;
			ClearTarget();
		}
		
		public Vector3 GetCellTopCenterPosFromStep(int step)
		{
			var c = sceneConfig.StepToGridCell[step].collider;
			var pos = c.bounds.center;
			pos.y += c.bounds.extents.y;
			// 再次射线检测地面
			RaycastHit hitInfo;
			// Casts down from one unit above the collider's top centre onto the Scene layer and
			// uses the hit height. Without a hit, the collider top is kept.
			Vector3 rayOrigin = pos + Vector3.up;
			int layerMask = 1 << LayerMask.NameToLayer("Scene");
			if (Physics.Raycast(rayOrigin, Vector3.down, out hitInfo, Mathf.Infinity, layerMask)) {
				pos.y = hitInfo.point.y;
			}
			
			return pos;
		}

		private void walkCharacterToTarget()
		{
		    List<int> path = new List<int>();

            findPath(targetStep, path);

            // An empty path means the character is already there or the target is unreachable.
            // Standing on the target yields a one-cell path, so its event and monster checks still
            // run.
            if (path.Count <= 0)
            {
                if (currentStep == targetStep)
                {
                    path.Add(targetStep);
                }
            }
            else
            {
                //如果是掉头，则需要先走第一个格子的中心点，防止跳到下一个格子
                if (currentPath.Count > 0 && currentPath[0] != path[0])
                {
                    // When the new route starts away from the old head and the character has
                    // already left its cell's centre heading for that head, the current cell is
                    // walked to first.
                    if (currentPath[0] != currentStep)
                    {
                        path.Insert(0, currentStep);
                    }
                    else
                    {
                        //如果是当前格子出发后非常接近格子两边的话，点击对边，需要先走当前格子的中心点 
                        Vector3 dir = GetCellTopCenterPosFromStep(currentPath[0]) - character.transform.position;
                        dir.y = 0;
                        Vector3 dir2 = character.transform.position - GetCellTopCenterPosFromStep(path[0]);
                        dir2.y = 0;
    
                        //只有完全相反的时候，需要先走中心点
                        if (dir.normalized != dir2.normalized)
                        {
                            path.Insert(0, currentStep);
                        }
                    }
                }
            }

            if (path.Count <= 0)
            {
                ClearTarget();
                return;
            }

            // Only cells that will actually be walked are recorded, so currentPath stays aligned
            // with the targets passed to the character.
            currentPath.Clear();
		    List<Vector3> pathPoses = new List<Vector3>();
            for (int i = 0; i < path.Count; i++)
            {
                GameObject gridCell = sceneConfig.StepToGridCell[path[i]];

                //如果有事件，只走到事件点
                Transform tranEvent = gridCell.transform.Find("EventStepFlag");
                // The walk stops before a flagged cell is added, so it ends on the cell before it.
                // The listener hears about the flag only when that cell heads the path.
                if (tranEvent != null && tranEvent.gameObject.activeSelf)
                {
                    //只有当前格子就有事件
                    if (i == 0)
                    {
                        if (OnMeetEvent != null)
                        {
                            OnMeetEvent(path[i]);
                        }
                    }
                    break;
                }

                //如果有怪，只走到怪所在点
                Transform tran = gridCell.transform.Find("MonsterAnim");
                // The same rule applies to a cell whose active MonsterAnim has children.
                if (tran != null && tran.gameObject.activeSelf && tran.childCount > 0)
                {
                    //只有当前格子就有怪
                    if (i == 0)
                    {
                        if (OnMeetMonster != null)
                        {
                            OnMeetMonster(path[i]);
                        }
                    }
                    break;
                }

                Vector3 pos = GetCellTopCenterPosFromStep(path[i]);
                pathPoses.Add(pos);
                currentPath.Add(path[i]);

                //传送点需要停下来
                Transform tranTeleport = gridCell.transform.Find("TeleporterStepFlag");
                // A teleporter cell is added and then ends the walk. It becomes the new target, so
                // arriving there clears it.
                if (tranTeleport != null)
                {
                    targetStep = path[i];
                    break;
                }
            }

		    if (pathPoses.Count > 0)
		    {
                // If the first cell is blocked, nothing is queued and targetStep stays set.
                characterBehaviour.AddMoveTargets(pathPoses.ToArray());

                Debug.DrawLine(characterBehaviour.gameObject.transform.position, pathPoses[0], Color.blue, 5, false);
                for (int i = 0; i < pathPoses.Count - 1; i++)
                {
                    Debug.DrawLine(pathPoses[i], pathPoses[i + 1], Color.blue, 3, false);
                }
		    }
		}

        private void updateCurrentStep()
        {
            int newStep = getCurrentStep ();
            if (newStep != currentStep) {
                currentStep = newStep;
                if (OnCurrentStepChanged != null) {
                    OnCurrentStepChanged (currentStep);
                }
            }
        }

        private int getCurrentStep()
		{			
			if (characterBehaviour.CurrentCollider == null) {
				characterBehaviour.UpdateCurrentCollider();
			}
			currentCollider = characterBehaviour.CurrentCollider;

            // Climbs from the collider's object to the nearest ancestor listed in gridCells,
            // giving -1 if none is listed.
            GameObject gridCell = currentCollider.gameObject;
            while (Array.IndexOf(sceneConfig.gridCells, gridCell) == -1)
            {
                if (gridCell.transform.parent == null)
                {
                    break;
                }

                gridCell = gridCell.transform.parent.gameObject;
            }         

		    int index = Array.IndexOf (sceneConfig.gridCells, gridCell);
		    if (index < 0)
		    {
		        return -1;
		    }
		    // steps and gridCells are parallel arrays, so a cell's index gives its step id.
		    return sceneConfig.steps [index];
		}
		
        private void findPath(int targetNode, List<int> nodes)
        {
            //已经在目标点，不需要移动
            if (currentStep == targetNode)
            {
                return;
            }

		    int index = 0;
		    List<int> processed = new List<int>();
		    // ranks[k] holds the cells first reached after k moves; ranks[0] holds only the
		    // start.
		    List<List<int>> ranks = new List<List<int>>();
		    processed.Add(currentStep);
		    List<int> sourceStep = new List<int>();
		    sourceStep.Add(currentStep);
		    ranks.Add(sourceStep);
		    bool completed = false;
		    // Breadth-first search over StepToConnections that skips cells inactive in the
		    // hierarchy. It stops as soon as the target is added; an empty rank means every
		    // reachable cell has been seen.
		    while (ranks[index].Count > 0) {
			    List<int> rank = new List<int>();
			    ranks.Add(rank);
			    foreach (var node in ranks[index]) {
				    foreach (var neibour in sceneConfig.StepToConnections[node]) {
					    if (processed.Contains(neibour)) {
						    continue;
					    }
					    if (!sceneConfig.StepToGridCell[neibour].activeInHierarchy) {
						    continue;
					    }
					    processed.Add(neibour);
					    rank.Add(neibour);
                        
                        //如果当前节点是终点的话，也处理完结束
					    if (neibour == targetNode) {
						    completed = true;
						    break;
					    }
				    }
				    if (completed) {
					    break;
				    }
			    }
			    if (completed) {
				    break;
			    }
			    ++ index;
		    }
            
            //没有找到节点，退出
		    if (processed[processed.Count-1] != targetNode) {
			    return;
		    }

		    nodes.Insert(0, targetNode);
		    // Walks back from the target through ranks k-1 down to 1, each time taking the first
		    // neighbour found in that rank. For example, ranks [[A],[B,C],[D]] with D linked to C
		    // yields C, D; the start cell is never included.
		    index = ranks.Count - 2;
		    while (index >= 1) {
			    List<int> currRank = ranks[index];
			    int node = nodes[0];
			    foreach (var neibour in sceneConfig.StepToConnections[node]) {
				    if (!currRank.Contains(neibour)) {
					    continue;
				    }
				    nodes.Insert(0, neibour);
				    break ;
			    }
			    -- index;
		    }
	    }
		
        void handleGridCellCenterReached()
		{
            if (currentPath.Count <= 0)
            {
                return;
            }

			updateCurrentStep();
			
			// Each arrival pops one cell, and the asserts expect the arrival cell to be the head
			// of currentPath.
			OlympusDebug.Assert (currentPath.Count > 0);
			OlympusDebug.Assert (currentPath [0] == currentStep);
            currentPath.RemoveAt(0);

            //如果到达目的地，清除目标
            if (currentStep == targetStep)
            {
                ClearTarget ();
            }

            if (OnGridCellCenterReached != null) {
				OnGridCellCenterReached(currentStep);
			}
		}
	}
}
