/*
 * Tints every child sprite of a map decoration to show its placement state, and can play a
 * special_add animation clip. Start caches the child PackedSprites, then SetMode recolours them
 * and records the mode that GetMode returns.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(SpriteManager))]
public class MapDecorationComponent : MonoBehaviour {

	public Vector2 mapSize = new Vector2(1,1);
	public PackedSprite[] childSprites;
	public DecorationModel.UserDecoration decoration;
	public MapDecorationObjectMode currentMode = MapDecorationObjectMode.NORMAL;
	
	// Use this for initialization
	public virtual void Start () {
		childSprites = gameObject.GetComponentsInChildren<PackedSprite>();
	
	}
	public virtual void SetMode(MapDecorationObjectMode type)
	{
		if (type == MapDecorationObjectMode.NORMAL) {
			SetChildrenColor(new Color(1f, 1f, 1f, 1.0f));
			currentMode = MapDecorationObjectMode.NORMAL;
		} else if (type == MapDecorationObjectMode.PLACE_ENABLE) {
			SetChildrenColor(new Color(1f, 1f, 1f, 0.8f));
			currentMode = MapDecorationObjectMode.PLACE_ENABLE;
		} else {
			// Any mode other than NORMAL or PLACE_ENABLE lands here, giving a dark grey tint at
			// 80% alpha, and is stored as PLASE_DISABLE.
			SetChildrenColor(new Color(0.3f, 0.3f, 0.3f, 0.8f));
			currentMode = MapDecorationObjectMode.PLASE_DISABLE;
		}
	}
	public virtual MapDecorationObjectMode GetMode()
	{
		return currentMode;
	}

	public virtual void AddAnimation()
	{
		var animation = gameObject.AddComponent<Animation>();
		// The clip comes from Resources and is registered on a newly added Animation component
		// under the same name it is then played by.
		var clip = Resources.Load("Map/Decos/Animations/special_add") as AnimationClip;
		animation.AddClip(clip, "special_add");
		animation.Play("special_add");
	}
	//ここから下は 見えなくする予定のため触らない事
	private void SetChildrenColor(Color c) {
		//一つもなければ処理抜ける
		if (childSprites.Length == 0) return;
		
		for (var i=0; i< childSprites.Length; i++) {
			childSprites[i].SetColor(c);
		}
	}
}
