/*
 * Draws three line-renderer tracks, one per risk tier, scaled to baseTransform's rect and replayed
 * from the history arrays stored in the current game data. Initialize must run first, because it
 * reads the rect size and each tier's scale. UpdateGraph then feeds one value per tier. The first
 * PointsInGraph calls grow each line by one vertex and respace it evenly across the width; later
 * calls scroll the line left and drop the oldest value. A tier's line is only touched while its
 * track on the player's investing state is non-null.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class InvestingGraph : MonoBehaviour
    {
        [SerializeField] private RectTransform baseTransform;
        public Transform pointZero;
        public LineRenderer lowTrackLine;
        public LineRenderer mediumTrackLine;
        public LineRenderer highTrackLine;

        /// <summary>
        /// Read from baseTransform's rect in Initialize and used as the x of the newest vertex;
        /// Reset sets it to 0.
        /// </summary>
        private float width;
        private float height;

        [SerializeField] private int _pointsInGraph = 5;

        private int _currentIndex;
        /// <summary>
        /// Counts the points added so far; once it reaches _pointsInGraph, the graph stops growing
        /// and starts scrolling.
        /// </summary>
        private int _pointsCreated;

        /// <summary>
        /// Spacing between vertices while the graph grows, recomputed as width / _pointsCreated
        /// before each added point.
        /// </summary>
        private float _cellWidth;

        private float _scaleValueLow;
        private float _scaleValueMedium;
        private float _scaleValueHigh;

        /// <summary>
        /// X of the next appended vertex: 0 for the very first point and width for every later one.
        /// </summary>
        private float _newPointX;

        public int PointsInGraph => _pointsInGraph;

        /// <summary>
        /// Expects at least three maxima, in low, medium, high order; fewer than three throws when
        /// indexing.
        /// </summary>
        public void Initialize( params float[] maxValues )
        {
            _newPointX = 0f;

            width = baseTransform.rect.width;
            height = baseTransform.rect.height;

            _cellWidth = width;

            // The values drawn are changes in percent, so the max multiplier is turned into percent
            // and a change equal to it maps to the graph height; e.g. max 0.02 (2 %) on a graph
            // 200 high gives 100. A max of 0 divides by zero.
            _scaleValueLow = height / ( maxValues[ 0 ] * 100 );
            _scaleValueMedium = height / ( maxValues[ 1 ] * 100 );
            _scaleValueHigh = height / ( maxValues[ 2 ] * 100 );

            _currentIndex = 0;
        }

        /// <summary>
        /// Rebuilds the lines from saved history. Any tier with no array gets a zero-filled one of
        /// PointsInGraph entries, which is stored back into the game data.
        /// </summary>
        public void LoadGraphHistory()
        {
            int minStartIndex = -1;

            float[] lowHistory = Systems.Global.Instance.CurrentGameData.investingData.lowRiskHistory;

            if (lowHistory == null)
            {
                lowHistory = new float[ _pointsInGraph ];
                Systems.Global.Instance.CurrentGameData.investingData.lowRiskHistory = lowHistory;
            }

            float[] mediumHistory = Systems.Global.Instance.CurrentGameData.investingData.mediumRiskHistory;

            if (mediumHistory == null)
            {
                mediumHistory = new float[ _pointsInGraph ];
                Systems.Global.Instance.CurrentGameData.investingData.mediumRiskHistory = mediumHistory;
            }

            float[] highHistory = Systems.Global.Instance.CurrentGameData.investingData.highRiskHistory;

            if (highHistory == null)
            {
                highHistory = new float[ _pointsInGraph ];
                Systems.Global.Instance.CurrentGameData.investingData.highRiskHistory = highHistory;
            }

            // Only the first unlocked tier, checked in low, medium, high order, decides where
            // replay starts: at its first non-zero entry. With low history [0, 0, 1.2, -0.5, 0.8],
            // replay starts at index 2 and feeds three values, and the zeros before it are treated
            // as empty slots.
            if (Globals.Instance.Player.Investing.lowRiskUnlocked)
            {
                for (int i = 0; i < lowHistory.Length; i++)
                {
                    if (lowHistory[ i ] != 0)
                    {
                        minStartIndex = i;
                        break;
                    }
                }
            }
            else if (Globals.Instance.Player.Investing.mediumRiskUnlocked)
            {
                for (int i = 0; i < mediumHistory.Length; i++)
                {
                    if (mediumHistory[ i ] != 0)
                    {
                        minStartIndex = i;
                        break;
                    }
                }
            }
            else if (Globals.Instance.Player.Investing.highRiskUnlocked)
            {
                for (int i = 0; i < highHistory.Length; i++)
                {
                    if (highHistory[ i ] != 0)
                    {
                        minStartIndex = i;
                        break;
                    }
                }
            }

            // If no tier is unlocked, or the chosen tier holds only zeros, the graph stays empty.
            if (minStartIndex == -1)
            {
                return;
            }

            // All three arrays are read at the same index, so each must hold at least
            // PointsInGraph entries.
            for (int i = minStartIndex; i < PointsInGraph; i++)
            {
                UpdateGraph( lowHistory[ i ], mediumHistory[ i ], highHistory[ i ] );
            }
        }

        /// <summary>
        /// Appends or scrolls one value on the low line. The medium and high methods below do the
        /// same with their own line and scale.
        /// </summary>
        public void UpdateLowTrackLine( float newValue, bool createNewPoint = false )
        {
            if (Globals.Instance.Player.Investing.lowRiskTrack == null)
                return;

            if (createNewPoint)
            {
                if (Globals.Instance.Player.Investing.lowRiskTrack != null)
                {
                    lowTrackLine.positionCount++;
                    //                                              X           Y
                    lowTrackLine.SetPosition( lowTrackLine.positionCount - 1, new Vector3( _newPointX, newValue * _scaleValueLow, -1f ) );

                    // Respaces the interior vertices to multiples of _cellWidth; vertex 0 keeps x
                    // 0 and the new last vertex sits at width. With width 400, the third point
                    // gives _cellWidth 200 and x values 0, 200, 400; the fourth gives 0, 133.3,
                    // 266.7, 400.
                    for (int i = lowTrackLine.positionCount - 2; i > 0; i--)
                    {
                        lowTrackLine.SetPosition( i, new Vector3( _cellWidth * i, lowTrackLine.GetPosition( i ).y, -1f ) );
                    }
                }
            }
            else
            {
                if (lowTrackLine.positionCount > 0)
                {
                    // Once the line is full, each vertex takes the y of its right neighbour but
                    // keeps its own x, so values shift one slot left and the oldest is lost. The
                    // new value then goes into the last slot at x = width.
                    for (int i = 0; i < lowTrackLine.positionCount - 1; i++)
                    {
                        lowTrackLine.SetPosition( i, new Vector3( lowTrackLine.GetPosition( i ).x, lowTrackLine.GetPosition( i + 1 ).y, -1f ) );
                    }

                    lowTrackLine.SetPosition( lowTrackLine.positionCount - 1, new Vector3( width, newValue * _scaleValueLow, -1f ) );
                }
            }
        }

        /// <summary>
        /// Same steps as UpdateLowTrackLine, on the medium line with _scaleValueMedium.
        /// </summary>
        public void UpdateMediumTrackLine( float newValue, bool createNewPoint = false )
        {
            if (Globals.Instance.Player.Investing.mediumRiskTrack == null)
                return;

            if (createNewPoint)
            {
                if (Globals.Instance.Player.Investing.mediumRiskTrack != null)
                {
                    mediumTrackLine.positionCount++;
                    //                                              X           Y
                    mediumTrackLine.SetPosition( mediumTrackLine.positionCount - 1, new Vector3( _newPointX, newValue * _scaleValueMedium, -1f ) );

                    for (int i = mediumTrackLine.positionCount - 2; i > 0; i--)
                    {
                        mediumTrackLine.SetPosition( i, new Vector3( _cellWidth * i, mediumTrackLine.GetPosition( i ).y, -1f ) );
                    }
                }
            }
            else
            {
                if (mediumTrackLine.positionCount > 0)
                {
                    for (int i = 0; i < mediumTrackLine.positionCount - 1; i++)
                    {
                        mediumTrackLine.SetPosition( i, new Vector3( mediumTrackLine.GetPosition( i ).x, mediumTrackLine.GetPosition( i + 1 ).y, -1f ) );
                    }

                    mediumTrackLine.SetPosition( mediumTrackLine.positionCount - 1, new Vector3( width, newValue * _scaleValueMedium, -1f ) );
                }
            }
        }

        /// <summary>
        /// Same steps as UpdateLowTrackLine, on the high line with _scaleValueHigh.
        /// </summary>
        public void UpdateHighTrackLine( float newValue, bool createNewPoint = false )
        {
            if (Globals.Instance.Player.Investing.highRiskTrack == null)
                return;

            if (createNewPoint)
            {
                if (Globals.Instance.Player.Investing.highRiskTrack != null)
                {
                    highTrackLine.positionCount++;
                    //                                              X           Y
                    highTrackLine.SetPosition( highTrackLine.positionCount - 1, new Vector3( _newPointX, newValue * _scaleValueHigh, -1f ) );

                    for (int i = highTrackLine.positionCount - 2; i > 0; i--)
                    {
                        highTrackLine.SetPosition( i, new Vector3( _cellWidth * i, highTrackLine.GetPosition( i ).y, -1f ) );
                    }
                }
            }
            else
            {
                if (highTrackLine.positionCount > 0)
                {
                    for (int i = 0; i < highTrackLine.positionCount - 1; i++)
                    {
                        highTrackLine.SetPosition( i, new Vector3( highTrackLine.GetPosition( i ).x, highTrackLine.GetPosition( i + 1 ).y, -1f ) );
                    }

                    highTrackLine.SetPosition( highTrackLine.positionCount - 1, new Vector3( width, newValue * _scaleValueHigh, -1f ) );
                }
            }
        }

        /// <summary>
        /// Does nothing unless the player has an active investment. All three lines share one
        /// grow-or-scroll decision per call.
        /// </summary>
        public void UpdateGraph( float lowValue, float mediumValue = 0f, float highValue = 0f )
        {
            if (Globals.Instance.Player.Investing.Invested)
            {
                bool createNewPoint = _pointsCreated < _pointsInGraph;

                if (createNewPoint)
                {
                    _currentIndex++;

                    // On the first point _pointsCreated is 0, so this float division gives
                    // infinity. A one-vertex line runs no respacing, so that value is never used.
                    _cellWidth = width / _pointsCreated;
                }

                UpdateLowTrackLine( lowValue, createNewPoint );
                UpdateMediumTrackLine( mediumValue, createNewPoint );
                UpdateHighTrackLine( highValue, createNewPoint );

                // The counter and next x are advanced only after the lines are drawn, because the
                // draw steps read their current values.
                if (createNewPoint)
                {
                    _newPointX = width;
                    _pointsCreated++;
                }
            }
        }

        /// <summary>
        /// Clears the saved history and the drawn lines. Initialize has to run again before the
        /// next point, because width is left at 0.
        /// </summary>
        public void Reset()
        {
            Systems.Global.Instance.CurrentGameData.investingData.lowRiskHistory = new float[ _pointsInGraph ];
            Systems.Global.Instance.CurrentGameData.investingData.mediumRiskHistory = new float[ _pointsInGraph ];
            Systems.Global.Instance.CurrentGameData.investingData.highRiskHistory = new float[ _pointsInGraph ];

            lowTrackLine.positionCount = 0;
            mediumTrackLine.positionCount = 0;
            highTrackLine.positionCount = 0;

            _currentIndex = 0;
            _pointsCreated = 0;

            width = 0;
            _newPointX = 0;
        }
    }
}
