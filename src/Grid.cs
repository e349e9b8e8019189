using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The board of bombs, collCount columns by rowCount rows, row 0 at the top. Each bomb stands at
/// its cell's world position (x, -y).
/// </summary>
public class Grid : MonoBehaviour {

	public Transform bombPrefab;
	public Transform boomPrefab;
	public Sprite[] bombSprites;

	private int collCount;
	private int rowCount;
	private Bomb[,] bombs;
	private float boomAnimateEndTime;

	/// <summary>
	/// True for Bomb.BOOM_ANIMATE_TIME after a blast.
	/// </summary>
	public bool isBoomAnimating {
		get { return Time.time < boomAnimateEndTime; }
	}

	public void init(int collCount, int rowCount) {
		this.collCount = collCount;
		this.rowCount = rowCount;
		Bomb.bombSprites = bombSprites;
	}

	public int getCollCount() {
		return collCount;
	}

	public int getRowCount() {
		return rowCount;
	}

	public Bomb getBomb(int x, int y) {
		return bombs[x, y];
	}

	/// <summary>
	/// Makes a random board if there is none, and shows it.
	/// </summary>
	public void show() {
		if(bombs == null) {
			bombs = new Bomb[collCount, rowCount];
			for(int y = 0; y < rowCount; y++) {
				for(int x = 0; x < collCount; x++) {
					createBomb(x, y);
				}
			}
		}
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Removes the bombs, so the next show makes a new board.
	/// </summary>
	public void hide() {
		if(bombs != null) {
			foreach(Bomb bomb in bombs) {
				Destroy(bomb.gameObject);
			}
			bombs = null;
		}
	}

	/// <summary>
	/// The colour indexes row by row.
	/// </summary>
	public int[] saveToArray() {
		int[] result = new int[collCount * rowCount];
		for(int i = 0; i < result.Length; i++) {
			result[i] = bombs[i % collCount, i / collCount].colorIndex;
		}
		return result;
	}

	public bool loadFromArray(int[] value) {
		if(value.Length != collCount * rowCount) {
			return false;
		}
		hide();
		bombs = new Bomb[collCount, rowCount];
		for(int i = 0; i < value.Length; i++) {
			createBomb(i % collCount, i / collCount).setColor(value[i]);
		}
		return true;
	}

	private Bomb createBomb(int x, int y) {
		Transform bombUI = Instantiate(bombPrefab, new Vector3(x, -y, 0), Quaternion.identity) as Transform;
		bombUI.parent = transform;
		Bomb bomb = bombUI.GetComponent<Bomb>();
		bomb.initRandom(x, y, this);
		bombs[x, y] = bomb;
		return bomb;
	}

	private void moveBomb(Bomb bomb, int y) {
		bombs[bomb.xIndex, y] = bomb;
		bomb.yIndex = y;
		bomb.transform.position = new Vector3(bomb.xIndex, -y, 0);
	}

	/// <summary>
	/// Blasts the group of same-coloured bombs joined by sides; under two, nothing happens.
	/// </summary>
	public bool bombBoom(Bomb bomb, out List<int> addedBombs, List<int> cacheAddedBombs = null) {
		List<Bomb> group = findGroup(bomb);
		if(group.Count < 2) {
			addedBombs = new List<int>();
			return false;
		}
		boomBombs(group, out addedBombs, cacheAddedBombs);
		return true;
	}

	/// <summary>
	/// The bombs above fall, and new ones fill each column from the top. Their colours come in
	/// order from cacheAddedBombs when given (a replayed step), else at random; addedBombs lists
	/// them in that order, so a replay gives the same board.
	/// </summary>
	public void boomBombs(List<Bomb> boomBombs, out List<int> addedBombs, List<int> cacheAddedBombs) {
		addedBombs = new List<int>();
		foreach(Bomb bomb in boomBombs) {
			bomb.destroy();
			bomb.GetComponent<BoxCollider2D>().enabled = false;
			bombs[bomb.xIndex, bomb.yIndex] = null;
		}
		for(int x = 0; x < collCount; x++) {
			int emptyY = rowCount - 1;
			for(int y = rowCount - 1; y >= 0; y--) {
				if(bombs[x, y] != null) {
					moveBomb(bombs[x, y], emptyY--);
				}
			}
			for(int y = 0; y <= emptyY; y++) {
				Bomb bomb = createBomb(x, y);
				if(cacheAddedBombs != null) {
					bomb.setColor(cacheAddedBombs[addedBombs.Count]);
				}
				addedBombs.Add(bomb.colorIndex);
			}
		}
		boomAnimateEndTime = Time.time + Bomb.BOOM_ANIMATE_TIME;
	}

	private List<Bomb> findGroup(Bomb bomb) {
		List<Bomb> group = new List<Bomb>();
		group.Add(bomb);
		for(int i = 0; i < group.Count; i++) {
			Bomb[] neighbours = { group[i].getUpBomb(), group[i].getDownBomb(), group[i].getLeftBomb(), group[i].getRightBomb() };
			foreach(Bomb item in neighbours) {
				if(item != null && item.colorIndex == bomb.colorIndex && !group.Contains(item)) {
					group.Add(item);
				}
			}
		}
		return group;
	}

	private List<List<Bomb>> findGroups() {
		List<List<Bomb>> groups = new List<List<Bomb>>();
		foreach(Bomb bomb in bombs) {
			if(!groups.Exists(g => g.Contains(bomb))) {
				groups.Add(findGroup(bomb));
			}
		}
		return groups.FindAll(g => g.Count >= 2);
	}

	/// <summary>
	/// The bombs of the largest groups, for the AI.
	/// </summary>
	public List<Bomb> findBombsWithMaxOneColorBombs() {
		List<List<Bomb>> groups = findGroups();
		int maxCount = 0;
		foreach(List<Bomb> group in groups) {
			maxCount = System.Math.Max(maxCount, group.Count);
		}
		List<Bomb> result = new List<Bomb>();
		foreach(List<Bomb> group in groups) {
			if(group.Count == maxCount) {
				result.AddRange(group);
			}
		}
		return result;
	}

	/// <summary>
	/// One random group of two or more, for the hint.
	/// </summary>
	public List<Bomb> findRandomOneColorBombs() {
		List<List<Bomb>> groups = findGroups();
		return groups.Count > 0 ? groups[Random.Range(0, groups.Count)] : new List<Bomb>();
	}
}
