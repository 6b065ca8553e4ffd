/*
 * Keeps a grid of placed cards, decides where a card may go, and scores a placement by walking
 * chains of equal side values out from the new card. It then plays the highlight and score effects
 * for those chains. Setup must run before any card is stored, because it allocates the grid and
 * the two placement shadows. ShowShadow calls FindSlot to store the card's slot, and PutCard tests
 * that same slot with the same condition, recording each scoring chain as Dots in a
 * DotPathCollection for ShowDots to animate in path order. World positions map to slots through
 * the board mesh's bounds, with row 0 at the top, and a rules override swapped in through the
 * request bus can veto plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameBoard : MonoBehaviour, GameBoardRequestBus.IHandler {
    /// <summary>
    /// One candidate slot from FindValidPositions: its coordinates, how many of its four orthogonal
    /// slots hold cards, and the match count and points CalculateScore gives there (both 0 unless
    /// scoring was requested).
    /// </summary>
    public class Position {
        public int x, y;
        public int neighbours, matches, score;
    }

    /// <summary>
    /// One step of a scoring chain: a card and the side index that matched (0 north, 1 west, 2
    /// south, 3 east). pathPosition is the dot's index in the list CheckPath builds, so a chain's
    /// origin is 0, and previousDot is the dot added just before it, or null for the origin.
    /// </summary>
    public class Dot {
        public Card card;
        public int side;
        public int pathPosition;
        public Dot previousDot;

        public Dot(Card card, int side, int pathPosition, Dot previousDot = null) {
            this.card = card;
            this.side = side;
            this.pathPosition = pathPosition;
            this.previousDot = previousDot;
        }
    }

    /// <summary>
    /// Merges the chains from one placement into a single set keyed by card and side, keeping the
    /// lowest path position for each key so a slot side shared by two chains is shown once, at its
    /// earliest step.
    /// </summary>
    public class DotPathCollection {
        public List<Dot> dots { get; protected set; }
        /// <summary>
        /// Highest pathPosition held, not the number of dots: a chain with positions 0 to 3 gives
        /// 3.
        /// </summary>
        public int largestPathLength { get; protected set; }


        public DotPathCollection() {
            dots = new List<Dot>();
        }

        public void AddDotsPath(List<Dot> dotsPath) {
            foreach (var dot in dotsPath) {
                Dot otherDot = dots.Find((Dot d) => d.card == dot.card && d.side == dot.side);
                if (otherDot == null)
                    dots.Add(dot);
                else if (dot.pathPosition < otherDot.pathPosition) {
                    // Removing and re-adding moves the dot to the end, so list order no longer
                    // follows position until Sort runs.
                    dots.Remove(otherDot);
                    dots.Add(dot);
                }
            }
            ComputeLargestPathLength();
        }

        public void Sort() {
            // InstantiateScore batches dots by watching pathPosition rise through the list, so
            // this must run before it.
            dots.Sort((Dot x, Dot y) => x.pathPosition.CompareTo(y.pathPosition));
        }

        protected void ComputeLargestPathLength() {
            largestPathLength = 0;
            foreach (Dot dot in dots)
                largestPathLength = Mathf.Max(largestPathLength, dot.pathPosition);
        }
    }

    [Header("Score Settings")]
    public ScoreSingle scoreSinglePrefab;
    public ScoreBonus scoreDoublePrefab;
    public ScoreBonus scoreTriplePrefab;
    public ScoreHighlight scoreHighlightPrefab;
    [Header("Shadows Settings")]
    public GameObject shadowValid;
    public GameObject shadowInvalid;
    /// <summary>
    /// Set while PulseInvalidShadowCoroutine runs, so a second pulse request is refused rather than
    /// starting a competing coroutine.
    /// </summary>
    private bool isPulsing = false;

    [Header("Board Settings")]
    public int width;
    public int height;
    [Range(0f, 1f), Tooltip("Interval (in seconds) between intantiations of single score prefabs.")]
    public float singleScoreInterval = 0.15f;
    public float shadowInvalidPulseSpeed = 2f;
    public float shadowInvalidPulseDuration = 1f;

    [Tooltip("The size in world space that the shadow must occupy.")]
    public float shadowWorldSpaceSize = 5.75f;

    /// <summary>
    /// Scene copies of the shadow prefabs, parented to the board's parent so their local positions
    /// share the space GetCardPosition returns.
    /// </summary>
    private GameObject objShadowValid;
    private GameObject objShadowInvalid;
    private MeshRenderer m_MeshRenderer;
    /// <summary>
    /// Placed cards indexed [x, y]; column 0 is the left edge and row 0 the top edge, so y grows
    /// downward on screen.
    /// </summary>
    private Card[,] cards;
    /// <summary>
    /// Bounding box of placed cards in slot indices. Index 0 is the column range; because rows
    /// count downward, cardMin[1] holds the largest row (bottom edge) and cardMax[1] the smallest
    /// (top edge).
    /// </summary>
    private int[] cardMin, cardMax;
    /// <summary>
    /// Slot range judged visible by AdjustVisibleArea, laid out the same way as cardMin and
    /// cardMax.
    /// </summary>
    private int[] visibleMin, visibleMax;
    /// <summary>
    /// Overlap of the card and visible ranges, filled by IsVisibleAreaAllowed.
    /// </summary>
    private int[] interMin, interMax;

    [Tooltip("Slot percentage that can be outside visible border."), Range(0f, 1f)]
    public float slotOutsidePercent = 0.75f;

    public static GameBoard instance { get; private set; }

    /// <summary>
    /// A default override until a bus request replaces it; IsValidPlay and HasValidPlay consult it
    /// first.
    /// </summary>
    private GameBoardRulesOverride m_RulesOverride = new GameBoardRulesOverride();

    /// <summary>
    /// Only the board that claims the singleton fetches its mesh renderer, which FindSlot,
    /// GetCardPosition and GetSlotSize all read.
    /// </summary>
    protected void Start() {
        if (instance == null) {
            instance = this;
            m_MeshRenderer = this.GetComponent<MeshRenderer>();
            Deck currentDeck = DeckManager.GetSelectedDeck();
            m_MeshRenderer.material.mainTexture = currentDeck.gameBoardBackground;
        }
    }

    protected void OnEnable() {
        // The matching Disconnect in OnDisable stops override requests from reaching a disabled
        // board.
        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Connect(this, null);
    }

    protected void OnDisable() {
        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Disconnect(this, null);
    }

    /// <summary>
    /// Must run before any card is set or shadow shown: it allocates the grid and bounds, then
    /// creates both shadows that HideShadow and ShowShadow use.
    /// </summary>
    public void Setup() {
        CardLimitInit();

        objShadowValid = Instantiate(shadowValid);
        objShadowInvalid = Instantiate(shadowInvalid);

        float shadowValdSpriteScale = objShadowValid.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        // Scales the shadow so its sprite width equals shadowWorldSpaceSize; a sprite 2.3 units
        // wide gives 5.75 / 2.3 = 2.5.
        float shadowValidScale = shadowWorldSpaceSize / shadowValdSpriteScale;
        objShadowValid.transform.SetParent(this.gameObject.transform.parent.transform);
        objShadowValid.transform.localScale = new Vector3(shadowValidScale, shadowValidScale, 1f);

        // Sized from its own sprite, independently of the valid shadow.
        float shadowInvaldSpriteScale = objShadowInvalid.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        float shadowInvalidScale = shadowWorldSpaceSize / shadowInvaldSpriteScale;
        objShadowInvalid.transform.SetParent(this.gameObject.transform.parent.transform);
        objShadowInvalid.transform.localScale = new Vector3(shadowInvalidScale, shadowInvalidScale, 1f);

        // Both shadows stay hidden until ShowShadow or PulseInvalidShadow activates one.
        HideShadow();
    }

    /// <summary>
    /// A slot accepts the card when the override allows it, it lies inside the grid, it is empty,
    /// and every occupied neighbour shows the same value on the touching side. No neighbour is
    /// required, so an isolated empty slot passes; callers pair this with HasNeighbour or
    /// CountNeighbours.
    /// </summary>
    public bool IsValidPlay(int x, int y, Card card) {
        return m_RulesOverride.IsValidPlay(x, y, card)
            && (0 <= x && x < width && 0 <= y && y < height)
            && (GetCard(x, y) == null)
            && (NeighboursMatch(x, y, card));
    }

    /// <summary>
    /// Off-grid slots read as empty because GetCard returns null for them, so edge and corner slots
    /// need no special case.
    /// </summary>
    public bool HasNeighbour(int x, int y) {
        return (GetCard(x, y - 1) != null)
            || (GetCard(x, y + 1) != null)
            || (GetCard(x - 1, y) != null)
            || (GetCard(x + 1, y) != null);
    }

    private int CountNeighbours(int x, int y) {
        int count = 0;
        if (GetCard(x, y - 1) != null)
            count++;
        if (GetCard(x, y + 1) != null)
            count++;
        if (GetCard(x - 1, y) != null)
            count++;
        if (GetCard(x + 1, y) != null)
            count++;
        return count;
    }

    /// <summary>
    /// Tests every slot with at least one neighbour against the card's current sides. Scoring runs
    /// with no dot collection, so nothing is recorded for display; and since the card is not stored
    /// on the grid, a chain that would loop back to its slot finds it empty and is not counted as
    /// closed.
    /// </summary>
    public List<Position> FindValidPositions(Card card, bool has_score = false) {
        List<Position> positions = new List<Position>();
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                int neighbours = CountNeighbours(x, y);
                if (neighbours > 0 && IsValidPlay(x, y, card)) {
                    int ms = 0, ps = 0;
                    if (has_score)
                        CalculateScore(card, x, y, null, out ms, out ps);
                    positions.Add(new Position() { x = x, y = y, neighbours = neighbours, matches = ms, score = ps });
                }
            }
        }
        return positions;
    }

    /// <summary>
    /// Uses the slot FindSlot last wrote into card.slotX and card.slotY, under the same test
    /// ShowShadow shows. The card is stored before scoring so a chain walking back into this slot
    /// finds the card itself and counts as closed. On failure both outputs are 0 and the board is
    /// unchanged.
    /// </summary>
    public bool PutCard(Card card, DotPathCollection dotPathCollection, out int ms, out int ps) {
        if (HasNeighbour(card.slotX, card.slotY) && IsValidPlay(card.slotX, card.slotY, card)) {
            SetCard(card.slotX, card.slotY, card);
            card.Place(this, card.slotX, card.slotY);
            CalculateScore(card, card.slotX, card.slotY, dotPathCollection, out ms, out ps);
            card.ShowShadows();
            return true;
        }

        ms = 0; ps = 0;
        return false;
    }

    /// <summary>
    /// Walks a chain out of each of the card's four sides, then combines them. A side whose value
    /// equals that of an adjacent side (0-1, 1-2, 2-3, 3-0) is linked instead of scored alone. Each
    /// unlinked chain that closes adds one match and its points; a linked pair adds one match with
    /// both chains' points when both close.
    /// </summary>
    private void CalculateScore(Card card, int x, int y, DotPathCollection dotPathCollection, out int ms, out int ps) {
        ms = 0;
        ps = 0;

        var dotsPath0 = new List<Dot>();
        var dotsPath1 = new List<Dot>();
        var dotsPath2 = new List<Dot>();
        var dotsPath3 = new List<Dot>();
        int side0, side1, side2, side3;
        int p0, p1, p2, p3;
        bool closedPath0 = false, closedPath1 = false, closedPath2 = false, closedPath3 = false;
        // Index of the linked side pair, or -1 when no two adjacent sides share a value.
        int matchLink = -1;

        int m0 = CheckPath(card, x, y, 0, out p0, out side0, dotsPath0);
        Debug.Log("M0 = " + m0 + " POINTS " + p0);

        int m1 = CheckPath(card, x, y, 1, out p1, out side1, dotsPath1);
        Debug.Log("M1 = " + m1 + " POINTS " + p1);

        int m2 = CheckPath(card, x, y, 2, out p2, out side2, dotsPath2);
        Debug.Log("M2 = " + m2 + " POINTS " + p2);

        int m3 = CheckPath(card, x, y, 3, out p3, out side3, dotsPath3);
        Debug.Log("M3 = " + m3 + " POINTS " + p3);

        // Later pairs overwrite matchLink, so only the last equal pair is scored in the switch,
        // while every flagged chain is excluded from single scoring. Example: sides A, A, B, C
        // link north and west (matchLink 0), and south and east are scored alone; sides A, A, A, A
        // flag all four but score only pair 3-0.
        if (side0 == side1) {
            matchLink = 0;
            closedPath0 = true;
            closedPath1 = true;
        }
        if (side1 == side2) {
            matchLink = 1;
            closedPath1 = true;
            closedPath2 = true;
        }
        if (side2 == side3) {
            matchLink = 2;
            closedPath2 = true;
            closedPath3 = true;
        }
        if (side3 == side0) {
            matchLink = 3;
            closedPath3 = true;
            closedPath0 = true;
        }

        // m0 is 1 only for a closed chain, so an open chain adds nothing even if CheckPath counted
        // points on it.
        if (!closedPath0 && m0 == 1) {
            ms = ms + 1;
            ps = ps + p0;
            if (dotPathCollection != null)
                dotPathCollection.AddDotsPath(dotsPath0);
        }
        if (!closedPath1 && m1 == 1) {
            ms = ms + 1;
            ps = ps + p1;
            if (dotPathCollection != null)
                dotPathCollection.AddDotsPath(dotsPath1);
        }
        if (!closedPath2 && m2 == 1) {
            ms = ms + 1;
            ps = ps + p2;
            if (dotPathCollection != null)
                dotPathCollection.AddDotsPath(dotsPath2);
        }
        if (!closedPath3 && m3 == 1) {
            ms = ms + 1;
            ps = ps + p3;
            if (dotPathCollection != null)
                dotPathCollection.AddDotsPath(dotsPath3);
        }

        // Both linked chains must close, and together they count as a single match however long
        // they are.
        switch (matchLink) {
            case 0:
                if (m0 == 1 && m1 == 1) {
                    ms = ms + 1;
                    ps = ps + (p0 + p1);
                    if (dotPathCollection != null) {
                        dotPathCollection.AddDotsPath(dotsPath0);
                        dotPathCollection.AddDotsPath(dotsPath1);
                    }
                }
                break;
            case 1:
                if (m1 == 1 && m2 == 1) {
                    ms = ms + 1;
                    ps = ps + (p1 + p2);
                    if (dotPathCollection != null) {
                        dotPathCollection.AddDotsPath(dotsPath1);
                        dotPathCollection.AddDotsPath(dotsPath2);
                    }
                }
                break;
            case 2:
                if (m2 == 1 && m3 == 1) {
                    ms = ms + 1;
                    ps = ps + (p2 + p3);
                    if (dotPathCollection != null) {
                        dotPathCollection.AddDotsPath(dotsPath2);
                        dotPathCollection.AddDotsPath(dotsPath3);
                    }
                }
                break;
            case 3:
                if (m3 == 1 && m0 == 1) {
                    ms = ms + 1;
                    ps = ps + (p3 + p0);
                    if (dotPathCollection != null) {
                        dotPathCollection.AddDotsPath(dotsPath3);
                        dotPathCollection.AddDotsPath(dotsPath0);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Hands the card its slot position from GetCardPosition; the grid is left untouched, unlike
    /// SetCard.
    /// </summary>
    public void PlaceCard(Card card, int x, int y) {
        card.Place(this.gameObject, GetCardPosition(x, y));
    }

    /// <summary>
    /// Every stored card goes through here so the card bounds used by IsVisibleAreaAllowed stay
    /// current. The array is indexed directly, so x and y must lie inside the grid.
    /// </summary>
    public void SetCard(int x, int y, Card card) {
        cards[x, y] = card;
        CardLimit(x, y);
    }

    public Card GetCard(int x, int y) {
        if (0 <= x && x < width && 0 <= y && y < height)
            return cards[x, y];
        return null;
    }

    /// <summary>
    /// Compares each side with the facing side of the card next to it: side 0 against the upper
    /// card's side 2, side 1 against the left card's side 3, and so on. A missing neighbour gives
    /// -1 and imposes no constraint.
    /// </summary>
    public bool NeighboursMatch(int x, int y, Card card) {
        int[] sides = new int[4];
        card.GetSides(sides);

        Card north = GetCard(x, y - 1);
        Card west = GetCard(x - 1, y);
        Card south = GetCard(x, y + 1);
        Card east = GetCard(x + 1, y);

        int northSide = (north) ? north.GetSide(2) : -1;
        int westSide = (west) ? west.GetSide(3) : -1;
        int southSide = (south) ? south.GetSide(0) : -1;
        int eastSide = (east) ? east.GetSide(1) : -1;

        return (northSide == -1 || sides[0] == northSide)
            && (westSide == -1 || sides[1] == westSide)
            && (southSide == -1 || sides[2] == southSide)
            && (eastSide == -1 || sides[3] == eastSide);
    }

    /// <summary>
    /// Follows a chain of equal side values from origin in direction dir, returning 1 if it closes
    /// and 0 if it reaches an empty slot, a mismatch or the step limit. Each step moves one slot
    /// and needs the target's facing side to equal the origin's side value; the chain may then turn
    /// onto a perpendicular side of the target holding that value. A target with no such side ends
    /// the chain as closed, as does reaching origin again.
    /// </summary>
    private int CheckPath(Card card, int x, int y, int dir, out int points, out int side, List<Dot> dots) {
        points = 0;
        // With no card given, the chain starts from the card stored at (x, y).
        var origin = (card) ? card : GetCard(x, y);
        // This starting value, or -1 with no origin, is compared at every step and by
        // CalculateScore to find linked pairs.
        side = (origin) ? origin.GetSide(dir) : -1;
        if (origin == null)
            return 0;

        // pathPosition is always the dot's index in the list, so the origin is 0 when the list
        // starts empty.
        dots.Add(new Dot(origin, dir, dots.Count, dots.Count > 0 ? dots.Last() : null));

        Card target = null;
        int[] sides = new int[4];
        bool closedPath = false;
        bool end = false;
        // Side indices double as directions, so turning onto sideLeft or sideRight just assigns it
        // to dir.
        int matchSide = 0;
        int sideLeft = 0;
        int sideRight = 0;
        int triesCount = 0; // MT-69: prevents shadow board loop and game crush
        do {
            Debug.Log("DIRECTION " + dir);
            ++triesCount;
            // A forced break leaves closedPath false, because every step that continues clears it,
            // so the chain counts as open.
            if (triesCount > 30) {
                Debug.Log("FORCE BREAK");
                break;
            }

            switch (dir) {
                case 0: // NORTH
                    y--;
                    matchSide = 2;
                    sideLeft = 1;
                    sideRight = 3;
                    break;
                case 1: // WEST
                    x--;
                    matchSide = 3;
                    sideLeft = 0;
                    sideRight = 2;
                    break;
                case 2: // SOUTH
                    y++;
                    matchSide = 0;
                    sideLeft = 1;
                    sideRight = 3;
                    break;
                case 3: // EAST
                    x++;
                    matchSide = 1;
                    sideLeft = 0;
                    sideRight = 2;
                    break;
                // Reachable only on the first step, since dir is later set only to 0 to 3; target
                // is still null, so the walk ends open.
                default:
                    Debug.Log("ERROR: INVALID DIRECTION, STOP");
                    end = true;
                    break;
            }

            if (!end)
                target = GetCard(x, y);

            if (target == null) {
                Debug.Log("TARGET NULL, STOP");
                end = true;
            }

            // Reachable only when origin is stored on the grid, as PutCard does before scoring.
            if (target == origin) {
                Debug.Log("TARGET IS ORIGIN, STOP");
                end = true;
                closedPath = true;
            }

            if (!end) {
                target.GetSides(sides);
                if (side == sides[matchSide]) {
                    dots.Add(new Dot(target, matchSide, dots.Count, dots.Count > 0 ? dots.Last() : null));

                    // The first match is worth 2, one per card, and each later match or turn adds
                    // 1. Example: a north match, a west turn, then a match on a card with no
                    // further turn gives 2 + 1 + 1 = 4.
                    if (points == 0)
                        points = points + 1;

                    points = points + 1;
                    closedPath = true;
                    // Left is tried first, so when both perpendicular sides match the chain turns
                    // left; the side straight ahead is never checked.
                    if (side == sides[sideLeft]) {
                        dots.Add(new Dot(target, sideLeft, dots.Count, dots.Count > 0 ? dots.Last() : null));
                        closedPath = false;
                        points = points + 1;
                        dir = sideLeft;
                    } else if (side == sides[sideRight]) {
                        dots.Add(new Dot(target, sideRight, dots.Count, dots.Count > 0 ? dots.Last() : null));
                        closedPath = false;
                        points = points + 1;
                        dir = sideRight;
                    }

                    end = closedPath;
                    if (end)
                        Debug.Log("CLOSED PATH, STOP");
                } else {
                    Debug.Log("NO MATCH, STOP");
                    end = true;
                }
            }
        } while (!end);

        return (closedPath) ? 1 : 0;
    }

    /// <summary>
    /// Sorting first is required because the coroutine batches dots by watching pathPosition grow.
    /// </summary>
    public void ShowDots(DotPathCollection dotPathCollection, Vector3 scorePosition) {
        dotPathCollection.Sort();
        StartCoroutine(InstantiateScore(dotPathCollection, scorePosition));
    }

    /// <summary>
    /// The first pass spawns a highlight per dot, waiting one highlight animation before each new
    /// position, and starts at 1 so positions 0 and 1 share the first batch. The second pass spawns
    /// a single score per dot, waiting singleScoreInterval before each new position from 0, then
    /// broadcasts DestroyHighlight. Positions 0, 0, 1, 2 give highlights 0, 0, 1, wait, 2, wait;
    /// then scores 0, 0, wait, 1, wait, 2, wait.
    /// </summary>
    IEnumerator InstantiateScore(DotPathCollection dotPathCollection, Vector3 scorePosition) {
        int currentPathPosition = 1;
        WaitForSeconds scoreHighlighAnimationDurationWait = new WaitForSeconds(scoreHighlightPrefab.animationDuration);
        for (int dotId = 0; dotId < dotPathCollection.dots.Count; dotId++) {
            if (dotPathCollection.dots[dotId].pathPosition > currentPathPosition) {
                yield return scoreHighlighAnimationDurationWait;
                currentPathPosition = dotPathCollection.dots[dotId].pathPosition;
            }
            ScoreHighlight scoreHighlight = Instantiate<ScoreHighlight>(scoreHighlightPrefab);
            scoreHighlight.transform.SetParent(this.transform.parent, false);
            scoreHighlight.transform.position = dotPathCollection.dots[dotId].card.transform.position;
            scoreHighlight.SetSprite(DeckManager.GetSelectedDeck().GetScoreHighlightSprite());
            // A chain's origin is only rotated a quarter turn per side index; later dots animate
            // from the previous dot's side to their own.
            if (dotPathCollection.dots[dotId].previousDot == null)
                scoreHighlight.transform.Rotate(0f, 0f, dotPathCollection.dots[dotId].side * 90f);
            else
                scoreHighlight.SetAnimationParams(dotPathCollection.dots[dotId].previousDot.side, dotPathCollection.dots[dotId].side);
        }
        // Lets the last highlight batch finish before scores start.
        yield return scoreHighlighAnimationDurationWait;

        WaitForSeconds singleScoreIntervalWait = new WaitForSeconds(singleScoreInterval);
        currentPathPosition = 0;
        foreach (Dot dot in dotPathCollection.dots) {
            if (dot.pathPosition > currentPathPosition) {
                yield return singleScoreIntervalWait;
                currentPathPosition = dot.pathPosition;
            }

            Vector3 spawnPosition = ScoreUtility.ComputeScoreSoucePosition(dot.card, dot.side);

            ScoreSingle scoreSingle = Instantiate<ScoreSingle>(scoreSinglePrefab, spawnPosition, Quaternion.identity);
            scoreSingle.transform.parent = this.transform.parent;
            scoreSingle.SetPosition(dot.card, dot.side, scorePosition);
        }

        yield return singleScoreIntervalWait;

        EBus<ScoreHightlightRequestBus.IHandler, ScoreHightlightRequestBus.Traits>.Broadcast(ScoreHightlightRequestBus.Events.DestroyHighlight);
    }

    /// <summary>
    /// One highlight duration plus one interval per path step, plus one single score's animation:
    /// with 0.5, 0.15, length 3 and 0.4, that is 0.65 * 3 + 0.4 = 2.35 seconds.
    /// </summary>
    public float GetSingleScoreAnimationDuration(int longestPath) {
        return (scoreHighlightPrefab.animationDuration + singleScoreInterval) * longestPath + scoreSinglePrefab.animationDuration;
    }

    /// <summary>
    /// Only a match count of 2 or 3 spawns a bonus, starting from the card's side-0 score position;
    /// any other count returns at once.
    /// </summary>
    public void ShowBonusDot(Card card, int match, int points, Vector3 scorePosition) {
        ScoreBonus scoreBonus;
        Vector3 spawnPosition = ScoreUtility.ComputeScoreSoucePosition(card, 0);
        switch (match) {
            case 2:
                scoreBonus = Instantiate<ScoreBonus>(scoreDoublePrefab, spawnPosition, Quaternion.identity);
                break;
            case 3:
                scoreBonus = Instantiate<ScoreBonus>(scoreTriplePrefab, spawnPosition, Quaternion.identity);
                break;
            default:
                return;
        }
        scoreBonus.transform.parent = this.transform.parent;
        scoreBonus.SetPosition(card, points, scorePosition);
    }

    /// <summary>
    /// Returns 0 for counts ShowBonusDot ignores, so callers can add the result unconditionally.
    /// </summary>
    public float GetBonusScoreAnimationDuration(int match) {
        switch (match) {
            case 2:
                return scoreDoublePrefab.animationDuration;
            case 3:
                return scoreTriplePrefab.animationDuration;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unless the override forces true, tries each hand card in all four rotations at every slot
    /// with a neighbour and stops at the first legal play. Each card's rotation is restored before
    /// moving on or returning; a null, empty or all-null hand yields false.
    /// </summary>
    public bool HasValidPlay(Card[] hand) {
        if (m_RulesOverride.ForceHasValidPlay())
            return true;

        if (hand != null && hand.Length > 0) {
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    // Occupied slots have neighbours too, but IsValidPlay rejects them.
                    if (this.HasNeighbour(x, y)) {
                        for (int i = 0; i < hand.Length; i++) {
                            Card card = hand[i];
                            if (card == null)
                                continue;

                            int savedRot = card.rotation;
                            for (int rot = 0; rot < 4; rot++) {
                                card.rotation = rot;
                                if (this.IsValidPlay(x, y, card)) {
                                    card.rotation = savedRot;
                                    return true;
                                }
                            }
                            card.rotation = savedRot;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Places the opening card with no check, since PutCard's neighbour requirement rejects every
    /// slot on an empty board. Integer halving picks the middle for odd sizes and the slot right of
    /// and below centre for even ones: width 4 gives column 2.
    /// </summary>
    public void PutInCenter(Card card) {
        int x = width / 2;
        int y = height / 2;
        SetCard(x, y, card);
        card.Place(this, x, y);
        card.ShowShadows();
    }

    public void HideShadow() {
        objShadowValid.SetActive(false);
        objShadowInvalid.SetActive(false);
    }

    /// <summary>
    /// Shows exactly one shadow at the card's slot under the condition PutCard applies. Off-grid
    /// slots still get a position past the board's edge and show the invalid shadow.
    /// </summary>
    public void ShowShadow(Card card) {
        FindSlot(card);

        bool isValid = this.HasNeighbour(card.slotX, card.slotY) && this.IsValidPlay(card.slotX, card.slotY, card);
        Vector3 position = this.GetCardPosition(card.slotX, card.slotY);

        objShadowValid.SetActive(isValid);
        objShadowValid.transform.localPosition = position;

        objShadowInvalid.SetActive(!isValid);
        objShadowInvalid.transform.localPosition = position;
    }

    /// <summary>
    /// The shadow pulses wherever ShowShadow last put it.
    /// </summary>
    public void PulseInvalidShadow() {
        if (isPulsing) {
            Debug.LogWarning("InvalidShadow is pulsing already!");
            return;
        }
        isPulsing = true;
        objShadowInvalid.SetActive(true);
        StartCoroutine(PulseInvalidShadowCoroutine());
    }

    /// <summary>
    /// Swings alpha between 0 and 0.5 at shadowInvalidPulseSpeed per second, flipping the target
    /// when it is reached (0.5 - 0.5 = 0, then 0.5 - 0 = 0.5). With speed 2 each swing takes 0.25
    /// seconds, so a 1-second pulse blinks twice; afterwards alpha returns to 0.5 and the shadow is
    /// hidden.
    /// </summary>
    IEnumerator PulseInvalidShadowCoroutine() {
        float elapsed = 0f;
        float targetAlpha = 0.5f;
        float currentAlpha = 0;
        SpriteRenderer shadowInvalidSpriteRenderer = objShadowInvalid.GetComponent<SpriteRenderer>();
        Color shadowColor = shadowInvalidSpriteRenderer.color;
        while (elapsed < shadowInvalidPulseDuration) {
            elapsed += Time.deltaTime;
            // Reactivated every frame so HideShadow or ShowShadow calls during the pulse do not
            // hide it.
            objShadowInvalid.SetActive(true);
            currentAlpha = Mathf.MoveTowards(currentAlpha, targetAlpha, Time.deltaTime * shadowInvalidPulseSpeed);
            shadowColor.a = currentAlpha;
            shadowInvalidSpriteRenderer.color = shadowColor;
            if (Mathf.Approximately(currentAlpha, targetAlpha))
                targetAlpha = 0.5f - targetAlpha;
            yield return null;
        }
        shadowColor.a = 0.5f;
        shadowInvalidSpriteRenderer.color = shadowColor;
        objShadowInvalid.SetActive(false);
        isPulsing = false;
    }

    /// <summary>
    /// Goes through instance, so it works only after a board's Start has run.
    /// </summary>
    public static Vector3 GetCardSlotWorldPosition(Card card) {
        return instance.GetSlotWorldPosition(card.transform.position);
    }

    /// <summary>
    /// Snaps a position to the centre of the slot it falls in, in world space.
    /// </summary>
    public Vector3 GetSlotWorldPosition(Vector3 position) {
        int slotX, slotY;
        FindSlot(position, out slotX, out slotY);
        Vector3 localPosition = GetCardPosition(slotX, slotY);
        // Moves the slot's local position into world space through the parent's transform.
        return this.transform.parent.TransformPoint(localPosition);
    }

    /// <summary>
    /// Moves the card onto the board's depth first, so a card held at another depth maps to the
    /// slot under it as the camera sees it. With a perspective camera and the default depths, a
    /// card off board depth has its offset from the camera scaled by 45 / 10 = 4.5.
    /// </summary>
    public void FindSlot(Card card) {
        var gameMode = GameplayStatics.GetGameMode<MelveviaGameMode>();
        Vector3 position = gameMode.ProjectPositionOnGameLayer(card.transform.position, GameLayer.BoardLayer);
        this.FindSlot(position, out card.slotX, out card.slotY);
    }

    /// <summary>
    /// Local width and height are the mesh's world size, while this.width and this.height are slot
    /// counts. Example: a 10-unit square board centred at 0 with 5 by 5 slots maps (1.2, 4) to
    /// column floor(3.1) = 3 and row 5 - 1 - floor(4.5) = 0. Results are not clamped, so positions
    /// past an edge give off-grid indices.
    /// </summary>
    public void FindSlot(Vector3 position, out int slotX, out int slotY) {
        float width = m_MeshRenderer.bounds.size.x;
        float height = m_MeshRenderer.bounds.size.y;

        float x0 = this.transform.position.x - (width / 2f);
        float y0 = this.transform.position.y - (height / 2f);

        float dx = position.x - x0;
        float dy = position.y - y0;

        slotX = Mathf.FloorToInt((dx * this.width) / width);
        slotY = this.height - 1 - Mathf.FloorToInt((dy * this.height) / height);
    }

    /// <summary>
    /// Inverse of FindSlot: the slot's centre as an offset from the board's centre, divided by the
    /// parent's x scale into parent units. Example: a 10-unit board under a parent scaled 2 with 5
    /// columns has 1-unit slots, so column 0 sits at 0 - 2.5 + 0.5 = -2.
    /// </summary>
    public Vector3 GetCardPosition(int slotX, int slotY) {
        float scale = this.transform.parent.transform.localScale.x;
        float width = m_MeshRenderer.bounds.size.x / scale;
        float height = m_MeshRenderer.bounds.size.y / scale;
        float slotWidth = width / this.width;
        float slotHeight = height / this.height;
        return new Vector3(
                (slotX * slotWidth) - (width / 2f) + (slotWidth / 2f),
                (-slotY * slotHeight) + (height / 2f) - (slotHeight / 2f),
                0f);
    }

    /// <summary>
    /// Width of one column in world units, used for AdjustVisibleArea's margin.
    /// </summary>
    public float GetSlotSize() {
        float boardWidth = m_MeshRenderer.bounds.size.x;
        float slotWidth = boardWidth / width;
        return slotWidth;
    }

    /// <summary>
    /// Starts the card bounds inverted (left past the last column, right at -1, bottom at -1, top
    /// at height) so the first SetCard sets all four. The grid and these bounds are built only when
    /// both sizes are positive.
    /// </summary>
    private void CardLimitInit() {
        if (width > 0 && height > 0) {
            cards = new Card[width, height];
            for (int w = 0; w < width; w++) {
                for (int h = 0; h < height; h++) {
                    cards[w, h] = null;
                }
            }
            cardMin = new int[2]{ width, -1 };
            cardMax = new int[2]{ -1, height };
        }

        interMin = new int[2]{ -1, -1 };
        interMax = new int[2]{ -1, -1 };
        visibleMin = new int[2]{ -1, -1 };
        visibleMax = new int[2]{ -1, -1 };
    }

    /// <summary>
    /// Grows the box to include (x, y); row checks are reversed because rows count downward.
    /// </summary>
    private void CardLimit(int x, int y) {
        if (x < cardMin[0]) cardMin[0] = x;
        if (y > cardMin[1]) cardMin[1] = y;
        if (x > cardMax[0]) cardMax[0] = x;
        if (y < cardMax[1]) cardMax[1] = y;
    }

    /// <summary>
    /// Widening the rectangle by slotOutsidePercent of a slot, then stepping each edge one slot
    /// inward, keeps a slot when at most that fraction of it lies outside. Example: 1-unit slots
    /// from x 0 with 0.75; a left edge at 2.7 gives 1.95, slot 1, then 2, keeping slot 2 with 70%
    /// outside, while an edge at 2.8 gives slot 3.
    /// </summary>
    private void AdjustVisibleArea(Rect visibleArea) {
        float slotOffset = this.GetSlotSize() * slotOutsidePercent;

        Vector3 visibleMin = new Vector3(visibleArea.xMin - slotOffset, visibleArea.yMin - slotOffset, 0);
        Vector3 visibleMax = new Vector3(visibleArea.xMax + slotOffset, visibleArea.yMax + slotOffset, 0);

        this.FindSlot(visibleMin, out this.visibleMin[0], out this.visibleMin[1]);
        this.FindSlot(visibleMax, out this.visibleMax[0], out this.visibleMax[1]);

        this.visibleMin[0]++;
        this.visibleMin[1]--;

        this.visibleMax[0]--;
        this.visibleMax[1]++;
    }

    /// <summary>
    /// True when a placed card falls inside the visible slot range. Ranges that miss the card box
    /// on either axis are rejected first, with row tests reversed; otherwise the overlap is
    /// scanned. The overlap never leaves the card bounds, so once a card is placed the scan stays
    /// inside the grid.
    /// </summary>
    public bool IsVisibleAreaAllowed(Rect visibleArea) {
        this.AdjustVisibleArea(visibleArea);

        if ((cardMax[0] < visibleMin[0])
         || (visibleMax[0] < cardMin[0])
         || (cardMax[1] > visibleMin[1])
         || (visibleMax[1] > cardMin[1])) {
            return false;
        }

        interMin[0] = cardMin[0] < visibleMin[0] ? visibleMin[0] : cardMin[0];
        interMax[0] = cardMax[0] < visibleMax[0] ? cardMax[0] : visibleMax[0];

        interMin[1] = cardMin[1] > visibleMin[1] ? visibleMin[1] : cardMin[1];
        interMax[1] = cardMax[1] > visibleMax[1] ? cardMax[1] : visibleMax[1];

        for (int x = interMin[0]; x <= interMax[0]; x++) {
            // Rows run from the bottom-edge index down to the top-edge index.
            for (int y = interMin[1]; y >= interMax[1]; y--) {
                if (cards[x, y] != null)
                    return true;
            }
        }
        return false;
    }

    void GameBoardRequestBus.IHandler.SetRulesOverride(GameBoardRulesOverride rulesOverride) {
        m_RulesOverride = rulesOverride;
    }

    /// <summary>
    /// A fresh default replaces the override rather than null, so IsValidPlay and HasValidPlay can
    /// keep calling it.
    /// </summary>
    void GameBoardRequestBus.IHandler.ClearRulesOverride() {
        m_RulesOverride = new GameBoardRulesOverride();
    }
}
