/*
 * Plans grid moves for enemy units on a board of squares laid out ten to a row. Start collects the
 * child squares, numbers them and caches each one's neighbour list. The move planners then read
 * that cache and the squares' live contents to pick a walk direction, which they send to the unit
 * either as a recommendation or as an immediate action. The player's square index and a dead flag
 * are pushed in from outside and drive the player-seeking behaviour. The spawn helpers rescan the
 * whole grid on every call to find empty and spawn-legal squares.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class GridController : MonoBehaviour
{
    [ReadOnly][SerializeField] private Vector3 _lastKnownPlayerLocation;
    [ReadOnly][SerializeField] private int _playerLocationGridSquareIndex;
    [ReadOnly][SerializeField] private bool _playerIsDead;
    /// <summary>
    /// Position in this list is the grid index: index % 10 gives the column and index / 10 the row,
    /// so square 37 sits in column 7, row 3.
    /// </summary>
    [ReadOnly][SerializeField] private List<GridSquare> _gridSquareList = new List<GridSquare>();
    private List<int> _emptyGridSquareIndexList = new List<int>();
    /// <summary>
    /// Both lists hold grid indices and are rebuilt by FindEmptyGridSquares; the spawning list only
    /// ever holds squares that are also in the empty list.
    /// </summary>
    private List<int> _legalSpawningSquares = new List<int>();
    /// <summary>
    /// Entry i is the neighbour list of square i, filled once in Start in the order left, right,
    /// up, down.
    /// </summary>
    [ReadOnly][SerializeField] private List<List<int>> _adjacentSquareMasterList = new List<List<int>>();


    private void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        // Indices follow the order GetComponentsInChildren returns, so the child squares must be
        // arranged row by row, ten per row, for the column and row arithmetic elsewhere to match
        // their real layout.
        _gridSquareList = GetComponentsInChildren<GridSquare>().ToList();
        for (int i = 0; i < _gridSquareList.Count; i++)
        {
            _gridSquareList[i].GridIndex = i;
            // Neighbours depend only on the index, so they are computed once here; every move
            // planner looks up this list by the unit's GridIndex.
            _adjacentSquareMasterList.Add(FindAdjacentSquares(i));
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlayerDied()
    {
        _playerIsDead = true;
    }

    public void PlayerPossessedNewEnemy()
    {
        // Clearing the flag sends SeekPlayer units back to chasing the player instead of the
        // chest.
        _playerIsDead = false;
    }

    public void UpdatePlayerLocation(Vector3 vec, int index)
    {
        _lastKnownPlayerLocation = vec;
        // Only the index is read by the planners; MoveTowardsPlayer steers toward it.
        _playerLocationGridSquareIndex = index;
    }

    /// <summary>
    /// Picks one empty, spawn-legal square with Random.Range, whose integer upper bound is
    /// exclusive, and returns that square's world position.
    /// </summary>
    public Vector3 RandomSpawnLocation()
    {
        FindEmptyGridSquares();
        int randomGridSquareIndex = Random.Range(0, _legalSpawningSquares.Count);
        return _gridSquareList[_legalSpawningSquares[randomGridSquareIndex]].transform.position;
    }

    /// <summary>
    /// Each pick is removed from the legal list, so one call never returns the same square twice;
    /// squares are not marked as taken here, so a later call may hand out the same squares again.
    /// </summary>
    public List<Vector3> RandomSpawnLocations(int numRequested)
    {
        List<Vector3> retList = new List<Vector3>();
        FindEmptyGridSquares();
        for (int i = 0; i < numRequested; i++)
        {
            int randomGridSquareIndex = Random.Range(0, _legalSpawningSquares.Count);
            retList.Add(_gridSquareList[_legalSpawningSquares[randomGridSquareIndex]].transform.position);
            _legalSpawningSquares.RemoveAt(randomGridSquareIndex);
        }
        return retList;
    }

    /// <summary>
    /// Works like RandomSpawnLocation but draws from every empty square, ignoring the spawn-legal
    /// flag.
    /// </summary>
    public Vector3 ReturnEmptyGridSquareLocation()
    {
        FindEmptyGridSquares();
        int randomGridSquareIndex = Random.Range(0, _emptyGridSquareIndexList.Count);
        return _gridSquareList[_emptyGridSquareIndexList[randomGridSquareIndex]].transform.position;
    }

    public void RemovePreviousIndex(int index, GameObject enemy)
    {
        _gridSquareList[index].RemoveObject(enemy);
    }


    /// <summary>
    /// Dispatches on the unit's behaviour; a behaviour not listed here gets no recommendation from
    /// this call.
    /// </summary>
    public void RecommendMoveToEnemy(UnitController enemy)
    {
        if (enemy.EnemyAiBehavior == UnitController.AIBehavior.Wander)
        {
            WalkAroundAimlessly(enemy);
        }
        else if (enemy.EnemyAiBehavior == UnitController.AIBehavior.WanderAggressively)
        {
            WalkAroundAimlesslyButAggressively(enemy);
        }
        else if (enemy.EnemyAiBehavior == UnitController.AIBehavior.OnlyTargetChest)
        {
            MoveTowardsChest(enemy);
        }
        else if (enemy.EnemyAiBehavior == UnitController.AIBehavior.SeekPlayer)
        {
            // While the player is flagged dead there is no square to chase, so seekers fall back
            // to the chest logic.
            if (_playerIsDead == false)
            {
                MoveTowardsPlayer(enemy);
            }
            else
            {
                MoveTowardsChest(enemy);
            }
        }

    }

    /// <summary>
    /// Keeps the neighbours that are empty, hold only this unit, or hold a chest worth moving
    /// toward, then steers toward the nearest chest by Manhattan distance.
    /// </summary>
    private void MoveTowardsChest(UnitController enemy)
    {
        int previousGridIndex = enemy.GridIndex;

        List<int> tempAdjacentSquares = new List<int>(_adjacentSquareMasterList[previousGridIndex]);
        for (int i = 0; i < tempAdjacentSquares.Count; i++)
        {
            if ( _gridSquareList[tempAdjacentSquares[i]].IsEmpty() == false &&
                 _gridSquareList[tempAdjacentSquares[i]].OnlyContainsTheObjectInQuestion(enemy.gameObject) == false &&
                 _gridSquareList[tempAdjacentSquares[i]].ContainsChestWorthMovingTowards() == false)
            {
                // Removing shifts the next entry into slot i, so i is stepped back to test that
                // entry on the next pass.
                tempAdjacentSquares.RemoveAt(i);
                i--;
            }
        }

        // With every neighbour blocked the unit idles, even if a chest is in its own square.
        if (tempAdjacentSquares.Count < 1)
        {
            enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
        }
        else
        {
            // FindNearestEmptyChest returns 0 when no chest exists, so in that case the target
            // becomes square 0, or the branch below runs if the unit is already on square 0.
            int targetIndex = FindNearestEmptyChest(previousGridIndex);
            // Already on the chest's square: the unit steers inside the square toward the chest's
            // position along the larger axis, with ties going horizontal; for a difference of (2,
            // -3) it walks down. This branch acts at once through PerformAction instead of
            // recommending.
            if (targetIndex == previousGridIndex)
            {
                Vector2 tempA = _gridSquareList[targetIndex].ChestPositionVector3();
                Vector2 tempB = enemy.transform.position;

                float xDiff = tempA.x - tempB.x;
                float yDiff = tempA.y - tempB.y;

                if (Mathf.Abs(xDiff) >= Mathf.Abs(yDiff))
                {
                    if (xDiff >= 0)
                    {
                        enemy.PerformAction(UnitController.UnitAction.WalkRight);
                    }
                    else
                    {
                        enemy.PerformAction(UnitController.UnitAction.WalkLeft);
                    }
                }
                else
                {
                    if (yDiff >= 0)
                    {
                        enemy.PerformAction(UnitController.UnitAction.WalkUp);
                    }
                    else
                    {
                        enemy.PerformAction(UnitController.UnitAction.WalkDown);
                    }
                }
                return;
            }

            // Columns and rows of the current and target squares are compared; a direction is a
            // candidate only if it closes the gap on that axis and the neighbour that way survived
            // the filter. From 37 toward 12, left (36) and up (27) are both candidates if open.
            List<UnitController.UnitAction> bestDirections = new List<UnitController.UnitAction>();
            int previousLocVecX = (previousGridIndex % 10);
            int previousLocVecY = ((previousGridIndex - (previousGridIndex % 10)) / 10);
            int targetLocVecX = (targetIndex % 10);
            int targetLocVecY = ((targetIndex - (targetIndex % 10)) / 10);

            if (targetLocVecX < previousLocVecX && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex - 1)) // Target Is To The Left
            {
                bestDirections.Add(UnitController.UnitAction.WalkLeft);
            }

            if (targetLocVecX > previousLocVecX && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex + 1)) // Target Is To The Right
            {
                bestDirections.Add(UnitController.UnitAction.WalkRight);
            }

            if (targetLocVecY < previousLocVecY && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex - 10)) // Target Is To The Up
            {
                bestDirections.Add(UnitController.UnitAction.WalkUp);
            }

            if (targetLocVecY > previousLocVecY && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex + 10)) // Target Is To The Down
            {
                bestDirections.Add(UnitController.UnitAction.WalkDown);
            }

            // One candidate is chosen at random; none means the target lies only in blocked
            // directions, so the unit idles.
            if (bestDirections.Count > 0)
            {
                int randomIndex = Random.Range(0, bestDirections.Count);
                enemy.MakeAIRecommendation(bestDirections[randomIndex]);
            }
            else
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
            }
        }
    }

    /// <summary>
    /// Same plan as MoveTowardsChest, but the target is the last reported player square and
    /// neighbours holding the player stay in the candidate list. If the unit shares the player's
    /// square, no axis differs and it idles.
    /// </summary>
    private void MoveTowardsPlayer(UnitController enemy)
    {
        int previousGridIndex = enemy.GridIndex;

        List<int> tempAdjacentSquares = new List<int>(_adjacentSquareMasterList[previousGridIndex]);
        for (int i = 0; i < tempAdjacentSquares.Count; i++)
        {
            if (_gridSquareList[tempAdjacentSquares[i]].IsEmpty() == false &&
                 _gridSquareList[tempAdjacentSquares[i]].OnlyContainsTheObjectInQuestion(enemy.gameObject) == false &&
                 _gridSquareList[tempAdjacentSquares[i]].ContainsChestWorthMovingTowards() == false &&
                 _gridSquareList[tempAdjacentSquares[i]].ContainsPlayer == false)
            {
                tempAdjacentSquares.RemoveAt(i);
                i--;
            }
        }

        if (tempAdjacentSquares.Count < 1)
        {
            enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
        }
        else
        {
            // Taken from the latest UpdatePlayerLocation call.
            int targetIndex = _playerLocationGridSquareIndex;

            List<UnitController.UnitAction> bestDirections = new List<UnitController.UnitAction>();
            int previousLocVecX = (previousGridIndex % 10);
            int previousLocVecY = ((previousGridIndex - (previousGridIndex % 10)) / 10);
            int targetLocVecX = (targetIndex % 10);
            int targetLocVecY = ((targetIndex - (targetIndex % 10)) / 10);

            if (targetLocVecX < previousLocVecX && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex - 1)) // Target Is To The Left
            {
                bestDirections.Add(UnitController.UnitAction.WalkLeft);
            }

            if (targetLocVecX > previousLocVecX && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex + 1)) // Target Is To The Right
            {
                bestDirections.Add(UnitController.UnitAction.WalkRight);
            }

            if (targetLocVecY < previousLocVecY && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex - 10)) // Target Is To The Up
            {
                bestDirections.Add(UnitController.UnitAction.WalkUp);
            }

            if (targetLocVecY > previousLocVecY && CheckIfAdjacentEmptySquare(tempAdjacentSquares, previousGridIndex + 10)) // Target Is To The Down
            {
                bestDirections.Add(UnitController.UnitAction.WalkDown);
            }

            if (bestDirections.Count > 0)
            {
                int randomIndex = Random.Range(0, bestDirections.Count);
                enemy.MakeAIRecommendation(bestDirections[randomIndex]);
            }
            else
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
            }
        }
    }

    /// <summary>
    /// Random walk that first checks for an adjacent chest: the first chest-holding neighbour in
    /// left, right, up, down order makes the unit step onto it at once with PerformAction.
    /// </summary>
    private void WalkAroundAimlesslyButAggressively(UnitController enemy)
    {
        int previousGridIndex = enemy.GridIndex;

        List<int> tempAdjacentSquares = new List<int>(_adjacentSquareMasterList[previousGridIndex]);

        for (int i = 0; i < tempAdjacentSquares.Count; i++)
        {
            if (_gridSquareList[tempAdjacentSquares[i]].ContainsChestWorthMovingTowards()) // If it contains a chest, move to it
            {
                int determinedIndex = tempAdjacentSquares[i];
                if (determinedIndex == previousGridIndex - 1)
                {
                    enemy.PerformAction(UnitController.UnitAction.WalkLeft);
                }
                else if (determinedIndex == previousGridIndex + 1)
                {
                    enemy.PerformAction(UnitController.UnitAction.WalkRight);
                }
                else if (determinedIndex == previousGridIndex - 10)
                {
                    enemy.PerformAction(UnitController.UnitAction.WalkUp);
                }
                else if (determinedIndex == previousGridIndex + 10)
                {
                    enemy.PerformAction(UnitController.UnitAction.WalkDown);
                }
                return;
            }

            // The chest test runs before this blocking test, so a neighbour holding a chest
            // alongside other objects triggers the step instead of being discarded.
            if (_gridSquareList[tempAdjacentSquares[i]].IsEmpty() == false &&
                _gridSquareList[tempAdjacentSquares[i]].OnlyContainsTheObjectInQuestion(enemy.gameObject) == false)
            {
                tempAdjacentSquares.RemoveAt(i);
                i--;
            }
        }

        if (tempAdjacentSquares.Count < 1)
        {
            enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
        }
        else
        {
            // A surviving neighbour is picked at random and mapped back to a direction by its
            // offset: -1 left, +1 right, -10 up, +10 down.
            int rand = Random.Range(0, tempAdjacentSquares.Count);
            rand = tempAdjacentSquares[rand];

            if (rand == previousGridIndex - 1)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkLeft);
            }
            else if (rand == previousGridIndex + 1)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkRight);
            }
            else if (rand == previousGridIndex - 10)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkUp);
            }
            else if (rand == previousGridIndex + 10)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkDown);
            }
            else
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
            }
        }
    }

    /// <summary>
    /// Plain random walk over neighbours that are empty or hold only this unit; chests get no
    /// special treatment.
    /// </summary>
    private void WalkAroundAimlessly(UnitController enemy)
    {
        int previousGridIndex = enemy.GridIndex;

        List<int> tempAdjacentSquares = new List<int>(_adjacentSquareMasterList[previousGridIndex]);
        for (int i = 0; i < tempAdjacentSquares.Count; i++)
        {
            if (_gridSquareList[tempAdjacentSquares[i]].IsEmpty() == false &&
                _gridSquareList[tempAdjacentSquares[i]].OnlyContainsTheObjectInQuestion(enemy.gameObject) == false)
            {
                tempAdjacentSquares.RemoveAt(i);
                i--;
            }
        }

        if (tempAdjacentSquares.Count < 1)
        {
            enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
        }
        else
        {
            int rand = Random.Range(0, tempAdjacentSquares.Count);
            rand = tempAdjacentSquares[rand];

            if (rand == previousGridIndex - 1)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkLeft);
            }
            else if (rand == previousGridIndex + 1)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkRight);
            }
            else if (rand == previousGridIndex - 10)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkUp);
            }
            else if (rand == previousGridIndex + 10)
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.WalkDown);
            }
            else
            {
                enemy.MakeAIRecommendation(UnitController.UnitAction.Idle);
            }
        }
    }

    /// <summary>
    /// Builds neighbours from column and row, dropping any off the grid, with columns 0 to 9 and
    /// rows 0 to 5. Square 0 gets 1 and 10; square 59 gets 58 and 49.
    /// </summary>
    private List<int> FindAdjacentSquares(int index)
    {
        List<int> adjacentSquares = new List<int>();
        int locVecX = (index % 10);
        int locVecY = ((index - (index % 10)) / 10);

        if (locVecX > 0) // Find Square To The Left
        {
            adjacentSquares.Add(index - 1);
        }

        if (locVecX < 9) // Find Square To The Right
        {
            adjacentSquares.Add(index + 1);
        }

        if (locVecY > 0) // Find Square Above
        {
            adjacentSquares.Add(index - 10);
        }

        if (locVecY < 5) // Find Square Below
        {
            adjacentSquares.Add(index + 10);
        }

        return adjacentSquares;
    }

    /// <summary>
    /// Reallocates both lists instead of clearing them, then scans every square.
    /// </summary>
    private void FindEmptyGridSquares()
    {
        _emptyGridSquareIndexList = new List<int>();
        _legalSpawningSquares = new List<int>();
        for (int i = 0; i < _gridSquareList.Count; i++)
        {
            if (_gridSquareList[i].IsEmpty())
            {
                _emptyGridSquareIndexList.Add(i);
                if (_gridSquareList[i].LegalSpawningSquare)
                _legalSpawningSquares.Add(i);
            }
        }
    }

    /// <summary>
    /// Scans every square for a chest worth moving toward and returns the one with the smallest
    /// distance in columns plus rows. From 37, a chest at 15 is 2 + 2 = 4 away and one at 39 is 2
    /// away, so 39 wins.
    /// </summary>
    private int FindNearestEmptyChest(int startIndex)
    {
        List<int> chestIndexList = new List<int>();
        for (int i = 0; i < _gridSquareList.Count; i++)
        {
            if (_gridSquareList[i].ContainsChestWorthMovingTowards())
            {
                chestIndexList.Add(i);
            }
        }

        if (chestIndexList.Count > 0)
        {
            int currentVecX = (startIndex % 10);
            int currentVecY = ((startIndex - (startIndex % 10)) / 10);

            int minIndex = chestIndexList[0];
            // 99 exceeds the largest distance between squares in rows 0 to 5, which is 9 + 5 = 14,
            // so the first chest always replaces it; the strict comparison below keeps the
            // earliest-listed chest on ties.
            int minDistance = 99;
            for (int i = 0; i < chestIndexList.Count; i++)
            {
                int otherVecX = chestIndexList[i] % 10;
                int otherVecY = ((chestIndexList[i] - (chestIndexList[i] % 10)) / 10);

                int distance = (Mathf.Abs(currentVecX - otherVecX)) + (Mathf.Abs(currentVecY - otherVecY));

                if (distance < minDistance)
                {
                    minDistance = distance;
                    minIndex = chestIndexList[i];
                }
            }

            return minIndex;
        }


        // With no chest on the grid, 0 is returned, and callers treat it as a square index.
        return 0;
    }

    /// <summary>
    /// Linear membership test over the filtered neighbour list, with the same result as
    /// tempSquares.Contains(desiredIndex).
    /// </summary>
    private bool CheckIfAdjacentEmptySquare(List<int> tempSquares, int desiredIndex)
    {

        for (int i = 0; i < tempSquares.Count; i++)
        {
            if (tempSquares[i] == desiredIndex)
            {
                return true;
            }
        }

        return false;
    }
}
