/*
 * A component that only holds the inspector references a level-select screen needs for one world,
 * with no behaviour of its own; DisallowMultipleComponent keeps one per GameObject.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public sealed class LevelSelect : MonoBehaviour
{
	public TextMeshPro levelName;

	public LevelSelectButton levelSelectButtonPrefab;
	public Transform levelSelectButtonsRoot;
	public MeshRenderer backDrop;

	public Material darkStar;
	public Material litStar;

	public List<LevelSelectButton> levelSelectButtons;
	public List<LevelButton> levelButtons;
	public LevelButton bossButton;
	public WorldType world;
}
