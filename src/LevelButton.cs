/*
 * Holds level-select button references: stars, a lock, a mesh, default and hover labels, and an
 * optional boss sprite.
 */
using TMPro;
using UnityEngine;

public sealed class LevelButton : PalazzoButton {
  public PalazzoComponentStar[] levelStars;
  public GameObject levelLock;
  public MeshRenderer meshRenderer;
  public TextMeshPro levelTextDefault;
  public TextMeshPro levelTextHover;
  public SpriteRenderer optionalBossSprite;
}
