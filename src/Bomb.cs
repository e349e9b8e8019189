/*
 * A single grid cell. It holds a colour index, which is picked at random or set directly and
 * selects a sprite from the shared static array, plus its column and row in the owning Grid. The
 * neighbour lookups ask that grid for the adjacent cell, or return null at an edge.
 * getShopItemBoomBomb builds on them to collect the cells hit by a dropped shop item. Removal
 * takes two steps: destroy marks the bomb inactive and starts a shake, and the shake's completion
 * calls destroy1, which hides the sprite, spawns the grid's explosion prefab and destroys the
 * object 0.3 s later. initRandom must run before any neighbour query, since every lookup reads the
 * grid reference it stores.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour {
	
	/// <summary>
	/// Shared by every bomb: its length is the number of colours, and it must be filled before any
	/// bomb is initialised, because setColor indexes it.
	/// </summary>
	public static Sprite[] bombSprites;
	/// <summary>
	/// Game waits this many seconds after a blast before it updates the life bars.
	/// </summary>
	public static float BOOM_ANIMATE_TIME = 0.6f;

	public int colorIndex;
	public int xIndex;
	public int yIndex;

	private Grid grid;
	/// <summary>
	/// True from bzzAnimate until the shake's completion callback clears it.
	/// </summary>
	public bool isBzzAnimating;
	/// <summary>
	/// Cleared by destroy, and Game.bombClick ignores inactive bombs, so a bomb that is being
	/// removed cannot be clicked again.
	/// </summary>
	public bool isActive = true;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void initRandom(int xIndex, int yIndex, Grid grid) {
		this.grid = grid;

		this.xIndex = xIndex;
		this.yIndex = yIndex;
		
		// The integer overload of Random.Range excludes the upper bound, so the index falls in
		// 0..Length-1, which setColor accepts.
		setColor(Random.Range(0, bombSprites.Length));
	}	
	
	public void setColor(int colorIndex) {
		if (!(colorIndex >= 0
		      && colorIndex < bombSprites.Length)) {
			throw new System.Exception("Invalide Bomb.colorIndex="+colorIndex);	
		}
		
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
			
		this.colorIndex = colorIndex;	
		sr.sprite = bombSprites[colorIndex];
	}

	public Bomb getUpBomb() {
		// Row 0 has no upper neighbour, so null is returned instead of querying index -1.
		return yIndex > 0 ? grid.getBomb(xIndex, yIndex - 1) : null;
	}

	public Bomb getDownBomb() {
		// The last row, at getRowCount() - 1, has no lower neighbour.
		return yIndex < grid.getRowCount() - 1 ? grid.getBomb(xIndex, yIndex + 1) : null;
	}

	public Bomb getLeftBomb() {
		return xIndex > 0 ? grid.getBomb(xIndex - 1, yIndex) : null;
	}
	
	public Bomb getRightBomb() {
		return xIndex < grid.getCollCount() - 1 ? grid.getBomb(xIndex + 1, yIndex) : null;
	}

	/// <summary>
	/// Picks a cell whose four neighbours all exist, so a cross or 3x3 pattern can be centred on
	/// it. From a left or right edge it steps one cell inward, then, if that cell lacks an up or
	/// down neighbour, one cell vertically. Example: corner (0,0) → right neighbour (1,0), which
	/// has no up neighbour, so its down neighbour (1,1) is returned.
	/// </summary>
	private Bomb getCentreBombByShopItemBoom(int shopItemId) {
		if (getLeftBomb() != null
		    && getRightBomb() != null
		    && getUpBomb() != null
		    && getDownBomb() != null) {
			return this;
		} else {
			Bomb bomb;
			if(getLeftBomb() == null || getRightBomb() == null) {
				bomb = getLeftBomb() == null ? getRightBomb() : getLeftBomb();
				return bomb.getUpBomb() != null && bomb.getDownBomb() != null 
						? bomb 
						: bomb.getUpBomb() != null ? bomb.getUpBomb() : bomb.getDownBomb();
			} else if(getUpBomb() == null || getDownBomb() == null) {
				bomb = getUpBomb() == null ? getDownBomb() : getUpBomb();
				return bomb.getLeftBomb() != null && bomb.getRightBomb() != null 
						? bomb 
						: bomb.getLeftBomb() != null ? bomb.getLeftBomb() : bomb.getRightBomb();
			}
		}
		
		throw new System.Exception("Unknown Bomb.getCentreBombByShopItemBoom");
	}
		
	/// <summary>
	/// Grenade takes the centre cell plus its four neighbours (5 cells), and dynamite adds the four
	/// diagonals (9 cells). The life item uses a fixed list of 30 coordinates no matter where it
	/// was dropped, and any other id gives an empty list.
	/// </summary>
	public System.Collections.Generic.List<Bomb> getShopItemBoomBomb(int shopItemId) {
		System.Collections.Generic.List<Bomb> result = new System.Collections.Generic.List<Bomb>();

		if(shopItemId == StepVO.TYPE_GRENADE || shopItemId == StepVO.TYPE_DINAMITE) {
			Bomb bomb = getCentreBombByShopItemBoom(shopItemId);
			result.Add(bomb);
			result.Add(bomb.getLeftBomb());
			result.Add(bomb.getRightBomb());
			result.Add(bomb.getUpBomb());
			result.Add(bomb.getDownBomb());
			
			if(shopItemId == StepVO.TYPE_DINAMITE) {
				result.Add(bomb.getLeftBomb().getUpBomb());
				result.Add(bomb.getLeftBomb().getDownBomb());
				result.Add(bomb.getRightBomb().getUpBomb());
				result.Add(bomb.getRightBomb().getDownBomb());
			}
		} else if(shopItemId == StepVO.TYPE_INC_LIFE) {
			// Indices reach 7 on both axes, which fits the 8 by 10 grid that Game.init creates.
			result.Add(grid.getBomb(3, 7));
			result.Add(grid.getBomb(3, 6));
			result.Add(grid.getBomb(2, 6));
			result.Add(grid.getBomb(2, 5));
			result.Add(grid.getBomb(1, 5));
			result.Add(grid.getBomb(1, 4));
			result.Add(grid.getBomb(0, 4));
			result.Add(grid.getBomb(0, 3));
			result.Add(grid.getBomb(0, 2));
			result.Add(grid.getBomb(1, 2));
			result.Add(grid.getBomb(1, 1));
			result.Add(grid.getBomb(2, 1));
			result.Add(grid.getBomb(2, 2));
			result.Add(grid.getBomb(3, 2));
			result.Add(grid.getBomb(3, 3));
			result.Add(grid.getBomb(4, 7));
			result.Add(grid.getBomb(4, 6));
			result.Add(grid.getBomb(5, 6));
			result.Add(grid.getBomb(5, 5));
			result.Add(grid.getBomb(6, 5));
			result.Add(grid.getBomb(6, 4));
			result.Add(grid.getBomb(7, 4));
			result.Add(grid.getBomb(7, 3));
			result.Add(grid.getBomb(7, 2));
			result.Add(grid.getBomb(6, 2));
			result.Add(grid.getBomb(6, 1));
			result.Add(grid.getBomb(5, 1));
			result.Add(grid.getBomb(5, 2));
			result.Add(grid.getBomb(4, 2));
			result.Add(grid.getBomb(4, 3));
		}

		return result;	
	}
	
	public void destroy() {
		isActive = false;
		// iTween calls the oncomplete method by name on this object, so renaming destroy1 would
		// leave the bomb undestroyed without any compile error.
		iTween.ShakeScale(gameObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.25f, "easeType", "linear"
		                                          , "oncomplete", "destroy1"));
	}

	public void bzzAnimate() {
		isBzzAnimating = true;
		try {
		iTween.ShakeScale(gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.25f, "easeType", "linear"
		                                          , "oncomplete", "bzzAnimateComplete"));
		} catch {
		}
	}
	
	/// <summary>
	/// Called by name from the bzzAnimate tween's oncomplete.
	/// </summary>
	public void bzzAnimateComplete() {
		isBzzAnimating = false;
	}

	private void destroy1() {
		gameObject.renderer.enabled = false;
		
		Transform boomUI = Instantiate(grid.boomPrefab
		               , gameObject.transform.position
		               , gameObject.transform.rotation) as Transform;
		// Parenting the explosion to the bomb means Destroy(gameObject) removes the explosion as
		// well.
		boomUI.parent = gameObject.transform;
		StartCoroutine(animateDestroy(boomUI));
	}

	IEnumerator animateDestroy(Transform boomUI) {
		// Total removal is 0.25 s of shake plus 0.3 s here, about 0.55 s, which ends just inside
		// BOOM_ANIMATE_TIME (0.6 s).
		yield return new WaitForSeconds(0.3f);
		Destroy(gameObject);
	}
}
