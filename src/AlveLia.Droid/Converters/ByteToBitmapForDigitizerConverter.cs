/*
 * Renders a preview pixel array as an Android Bitmap showing the rectangles and polygons a user
 * marks by touch, and keeps those marks in static state that all instances share. Each instance
 * subscribes to messenger messages for initialize, touch, mode change, confirm, undo, delete,
 * delete-undo and bitmap request; these handlers edit the static point list _tuchList and set
 * button state on the DigitizePreviewViewModel taken from the initialize message. Convert, called
 * by MvvmCross binding, tints the image, adds region outlines and the selection highlight in edit
 * modes, and caches the unrotated result in _digitizerBitmap. A bitmap request turns that cached
 * bitmap into a two-color region mask and publishes its pixels. The initialize message has to come
 * before touches and mode changes, because their handlers dereference _viewModel, which starts
 * null.
 */
using Android.Graphics;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Plugin.Messenger;
using MvvmCross.UI;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.ViewModels.Print;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// ピクセル配列をデジタイズ表示用の<see cref="Bitmap"/>に変換するコンバータです。
    /// </summary>
    public class ByteToBitmapForDigitizerConverter : MvxValueConverter<object[], Bitmap>
    {
        #region メンバー変数
        /// <summary>
        /// Fill color of the small vertex squares drawn at rectangle corners and polygon points.
        /// </summary>
        private readonly Color _pointFillColor = new Color(255, 255, 255);
        /// <summary>
        /// Outline color for regions that are still open or selected, and for the outline of vertex
        /// squares on such regions.
        /// </summary>
        private readonly Color _activeAreaColor = new Color(86, 79, 176);
        /// <summary>
        /// Outline color for fixed regions; DrawAreaLine starts its paint with it, and vertex
        /// squares of fixed polygons are filled with it.
        /// </summary>
        private readonly Color _passiveAreaColor = new Color(127, 127, 127);
        #endregion

        #region 購読トークン
        /// <summary>
        /// Each field initializer resolves the messenger and subscribes on the main thread, so
        /// every converter instance gets its own subscriptions while all of them act on the same
        /// static fields. Initialize resets editing to TwoPoint mode, takes the view model from the
        /// message sender, and clears the points, the delete buffer and both indexes.
        /// </summary>
        private readonly MvxSubscriptionToken _initializeSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerInitializeMessage>((DigitizerInitializeMessage m) =>
            {
                _currentMode = DigitizerMode.TwoPoint;
                _viewModel = (DigitizePreviewViewModel)m.Sender;
                _tuchList.Clear();
                _deletePoints.Clear();
                _selectAreaIndex = -1;
                _deleteAreaIndex = -1;
                // Frees the cached rendered bitmap; the field still refers to it until the next
                // Convert assigns a new one.
                _digitizerBitmap?.Recycle();
                _digitizerBitmap?.Dispose();
            });
        /// <summary>
        /// Touch handler: the message carries the point together with the mode it was made in, and
        /// that mode becomes the current one.
        /// </summary>
        private readonly MvxSubscriptionToken _subscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerTuchMessage>((DigitizerTuchMessage m) =>
            {
                _currentMode = m.Point.Mode;
                TuchPoint point = m.Point;
                // When the preview is shown rotated, the touch is mapped back to fractions of the
                // unrotated image: (x, y) becomes (y, 1 - x), so (0.2, 0.7) becomes (0.7, 0.8).
                // Both temporaries are computed before either assignment because point and m.Point
                // refer to the same object.
                if (_isRotate)
                {
                    var tempX = (m.Point.Y * _previewSize.WidthPx);
                    var tempY = (_previewSize.HeightPx - (m.Point.X * _previewSize.HeightPx));
                    point.X = tempX / _previewSize.WidthPx;
                    point.Y = tempY / _previewSize.HeightPx;
                }
                // Filtered snapshots are taken before the new point is added, so their lengths
                // count only existing points.
                TuchPoint[] twoPoints = _tuchList.Where((TuchPoint p) => p.Mode == DigitizerMode.TwoPoint).ToArray();
                TuchPoint[] multiPoints = _tuchList.Where((TuchPoint p) => p.Mode == DigitizerMode.MultiPoint).ToArray();
                switch (_currentMode)
                {
                    case DigitizerMode.TwoPoint: // 2点選択モードか画像分離モード
                        // Integer halving counts completed pairs: 99 points give 49, so a 100th
                        // point is still accepted; 100 points give 50, so every further touch is
                        // refused.
                        if (twoPoints.Length / 2 >= 50)  // 50個以上の時エラーメッセージ
                        {
                            // On refusal only the error message is published and the point is not
                            // stored; the button update at the end still runs.
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerErrMessage(Resources.TaStr0195));
                        }
                        else
                        {
                            // An even count means this touch starts a new rectangle, so the
                            // selection is cleared and the previous region's end point, if it is
                            // only pre-fixed, is fixed here.
                            if (twoPoints.Length % 2 == 0) // 偶数の時
                            {
                                // 選択解除
                                _selectAreaIndex = -1;
                                if (_tuchList.Any() && _tuchList.Last().IsPreFix)
                                {
                                    // 確定する
                                    _tuchList.Last().IsFix = true;
                                }
                            }
                            else
                            {
                                // An odd count means this touch is the second corner. It closes
                                // the rectangle as pre-fixed, and the selection moves to the
                                // newest existing entry, which is the first corner when the
                                // touches came in that order.
                                point.IsPreFix = true;
                                _selectAreaIndex = _tuchList.Count - 1;
                            }
                            // The point is appended in both branches, so TwoPoint entries always
                            // alternate between first and second corners.
                            _tuchList.Add(point); // tuchlistに書き加える
                        }
                        break;

                    case DigitizerMode.MultiPoint: //　N点選択モードか画像分離モード
                        {
                            // Polygons are counted by their pre-fixed closing points, so once 50
                            // polygons are confirmed every further MultiPoint touch is refused.
                            if (multiPoints.Where(x => x.IsPreFix).Count() >= 50)    // 50個以上の時エラーメッセージ
                            {
                                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerErrMessage(Resources.TaStr0195));
                            }
                            else
                            {
                                // Index just after the last fixed MultiPoint within multiPoints,
                                // or 0 when FindLastIndex finds none and returns -1. The points
                                // from there on are counted, and 256 or more of them block any
                                // further point.
                                int multiPointFixIndex = multiPoints.ToList().FindLastIndex(p => p.IsFix) + 1;
                                if ((multiPoints.Length - multiPointFixIndex) >= 256)
                                {
                                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerErrMessage(Resources.TaStr0197));
                                }
                                else if (IsPathIntersect(multiPoints, point))
                                {
                                    // Refused when the new edge, from the last point to this
                                    // touch, would cross an earlier edge of the open polygon.
                                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerErrMessage(Resources.TaStr0196));
                                }
                                else
                                {
                                    // A new point starts a polygon when no MultiPoint exists yet
                                    // or the last one closed a polygon. Only in that case is the
                                    // previous region's pre-fixed end point fixed, so adding a
                                    // vertex to an open polygon leaves earlier regions alone.
                                    bool isPreFix = false;
                                    if (!multiPoints.Any())
                                    {
                                        isPreFix = true;
                                    }
                                    else if (multiPoints.Last().IsPreFix) // 仮点
                                    {
                                        isPreFix = true;
                                    }
                                    if (isPreFix && _tuchList.Any() && _tuchList.Last().IsPreFix) // 2こめ以降の時
                                    {
                                        _tuchList.Last().IsFix = true;
                                    }
                                    // The new vertex is not marked; only the confirm message later
                                    // marks a polygon's last point as pre-fixed.
                                    _tuchList.Add(point);
                                    // Clearing the selection keeps DrawSelectArea from drawing an
                                    // extra highlight while the polygon grows.
                                    _selectAreaIndex = -1;
                                }
                            }
                        }
                        break;

                    case DigitizerMode.Delete: // 範囲選択モード
                        // Delete mode with no points returns at once, without a button update.
                        if (!_tuchList.Any())
                        {
                            return;
                        }
                        // The touched region, given as the _tuchList index of its first point, or
                        // -1 when the touch hits no region; the delete handler does nothing for
                        // -1.
                        _selectAreaIndex = GetSelectAreaIndex(twoPoints, multiPoints, point.X, point.Y);
                        // This converter's own delete handler receives the message and removes the
                        // selected region, so one touch in Delete mode removes the region under
                        // it.
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerDeleteMessage(_viewModel));
                        break;
                    default:
                        break;
                }
                // Button state is refreshed after every touch that reaches this point, including
                // refused ones; true makes the edit modes check for unfinished regions.
                EditModeProhibition(true);
            });
        private readonly MvxSubscriptionToken _changeModeSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerModeMessage>((DigitizerModeMessage m) =>
            {
                _currentMode = m.Mode;
                // Entering None, the view mode, drops any selection so no highlight is drawn.
                if (_currentMode == DigitizerMode.None)
                {
                    _selectAreaIndex = -1;
                }

                // 最後のタッチ位置が仮点の場合は確定点に変更する
                if (_tuchList.Any() && _tuchList.Last().IsPreFix)
                {
                    // The region closed in the old mode is fixed, so the next region in any mode
                    // starts cleanly after it.
                    _tuchList.Last().IsFix = true;
                }
                // false picks the plain button layout of the new mode rather than the checks for
                // unfinished regions.
                EditModeProhibition(false);
            });
        private readonly MvxSubscriptionToken _deleteAreaSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerDeleteMessage>((DigitizerDeleteMessage m) =>
            {
                // Nothing is deleted when no region is selected.
                if (_selectAreaIndex == -1)
                {
                    return;
                }
                // The selected region runs from _selectAreaIndex to its first fixed point, or to
                // the end of the list when no later point is fixed. Example: with fixed points at
                // 1 and 3 and selection 2, entries 2 and 3 are removed; with selection 4 and no
                // later fixed point, entries 4 to the end are removed.
                var lastPointIndex = _tuchList.Count - 1;
                for (var i = _selectAreaIndex; i < _tuchList.Count; i++)
                {
                    if (_tuchList[i].IsFix)
                    {
                        lastPointIndex = i;
                        break;
                    }
                }

                // Only the latest deletion is kept, together with its index, for
                // DigitizerDeleteUndoMessage to put back.
                _deletePoints.Clear();
                _deletePoints.AddRange(_tuchList.Skip(_selectAreaIndex).Take(lastPointIndex - _selectAreaIndex + 1));
                _deleteAreaIndex = _selectAreaIndex;
                _tuchList.RemoveRange(_selectAreaIndex, lastPointIndex - _selectAreaIndex + 1);
                // The view model is notified only after the list has changed.
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerDeleteCompleteToViewModelMessage(_viewModel));
                if (!_tuchList.Any())
                {
                    // With every point gone there is nothing left to select.
                    _selectAreaIndex = -1;
                    return;
                }

                // Otherwise the last remaining region becomes the selection.
                _selectAreaIndex = GetLastAreaIndex();
            });
        private readonly MvxSubscriptionToken _undoSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerUndoMessage>((DigitizerUndoMessage m) =>
            {
                // Removes only the newest point and needs the list to be non-empty;
                // EditModeProhibition disables the Undo button when the list is empty or its last
                // point is fixed.
                _tuchList.RemoveAt(_tuchList.Count - 1);
                _selectAreaIndex = -1;
                // If nothing remains or the remaining list ends in a fixed point, no region is
                // open, so the plain layout is used and the last region is selected; otherwise the
                // open region keeps the checks used after a touch.
                if (_tuchList.Count == 0 || _tuchList[_tuchList.Count - 1].IsFix)
                {
                    EditModeProhibition(false);
                    _selectAreaIndex = GetLastAreaIndex();
                }
                else
                {
                    EditModeProhibition(true);
                }
            });
        private readonly MvxSubscriptionToken _deleteUndoSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerDeleteUndoMessage>((DigitizerDeleteUndoMessage m) =>
            {
                if (_deletePoints == null)
                {
                    return;
                }
                // Reinserts the last deleted run at the index it was removed from and selects it
                // again.
                _tuchList.InsertRange(_deleteAreaIndex, _deletePoints);
                _selectAreaIndex = _deleteAreaIndex;
            });
        private readonly MvxSubscriptionToken _fixSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerPreFixMessage>((DigitizerPreFixMessage m) =>
            {
                // The points after the last fixed point form the open polygon; -1 from
                // FindLastIndex means none is fixed, so it starts at 0.
                int fixIndex = _tuchList.FindLastIndex(p => p.IsFix);
                int pointCountStartIndex = fixIndex == -1 ? 0 : fixIndex + 1;
                TuchPoint[] multiPoints = _tuchList.Where(p => p.Mode == DigitizerMode.MultiPoint).ToArray();

                // Passing the open polygon's first point as newPoint makes IsPathIntersect test
                // the closing edge, from the last vertex back to the start, against the polygon's
                // other edges.
                if (IsPathIntersect(multiPoints, _tuchList[pointCountStartIndex]))
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerErrMessage(Resources.TaStr0691));
                    return;
                }
                else
                {
                    // The selection moves to the open polygon's start even when the polygon is too
                    // short to confirm.
                    _selectAreaIndex = pointCountStartIndex;

                    // At least three points are needed for an area; with fewer, nothing is marked
                    // and the buttons stay as they were.
                    if (_tuchList.Count() - _selectAreaIndex >= 3)
                    {
                        // Marking the last MultiPoint as pre-fixed closes the polygon: the next
                        // MultiPoint touch starts a new one, and DrawMultiPointDigitizeColor now
                        // tints it.
                        _tuchList.FindLast(point => point.Mode == DigitizerMode.MultiPoint).IsPreFix = true;
                        _viewModel.IsPreFix = true;
                        // Other modes become usable again, and the multi-point confirm button
                        // gives way to the enabled area confirm button.
                        _viewModel.ViewModeButton.IsDisable = false;
                        _viewModel.TwoPointButton.IsDisable = false;
                        _viewModel.DeleteButton.IsDisable = false;
                        _viewModel.IsVisibleMultiPointFix = false;
                        _viewModel.IsVisibleAreaFix = true;
                        ChangeAreaFixButtonState(true);
                    }
                }
            });
        private readonly MvxSubscriptionToken _requestBitmapSubscriptionToken = Mvx.IoCProvider.Resolve<IMvxMessenger>()
            .SubscribeOnMainThread<DigitizerRequestBitmapMessage>((DigitizerRequestBitmapMessage m) =>
            {
                // Any exception falls into the empty catch, and then no DigitizerBitmapMessage is
                // published.
                try
                {
                    // Builds the mask from the cached, unrotated preview using the colors from the
                    // latest Convert call.
                    Bitmap bitmap = GetDigitizerAreaBitmap(_digitizerBitmap, _color, _digitizerColor);
                    var pixels = new int[m.Size.WidthPx * m.Size.HeightPx];
                    // m.Size gives both the row stride and the area read, so the published array
                    // is row-major with WidthPx * HeightPx entries and has to fit inside the
                    // cached bitmap.
                    bitmap.GetPixels(pixels, 0, m.Size.WidthPx, 0, 0, m.Size.WidthPx, m.Size.HeightPx);
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DigitizerBitmapMessage(pixels));
                    // The mask is a new copy and is released here; the cached preview stays for
                    // later Convert calls and requests.
                    bitmap.Recycle();
                    bitmap.Dispose();
                }
                catch { }
            });
        #endregion

        #region 静的メンバー変数
        /// <summary>
        /// Every touched point in order, with X and Y as fractions of the preview, since drawing
        /// multiplies them by canvas width and height. A rectangle is a pair of consecutive
        /// TwoPoint entries whose second entry becomes pre-fixed; a polygon is a run of MultiPoint
        /// entries whose last entry becomes pre-fixed on confirm. IsFix is added when the next
        /// region starts or the mode changes, so each region ends at its first fixed point.
        /// </summary>
        private static List<TuchPoint> _tuchList = new List<TuchPoint>();
        /// <summary>
        /// _tuchList index of the first point of the selected region, or -1 for none.
        /// </summary>
        private static int _selectAreaIndex = -1;
        /// <summary>
        /// Set by each Convert call; the touch handler also reads it to map touches back from the
        /// rotated view.
        /// </summary>
        private static bool _isRotate = false;
        /// <summary>
        /// Stroke width in pixels and also half the side of each vertex square: a square spans x -
        /// 2 to x + 2, which is 4 pixels.
        /// </summary>
        private static int _lineWidth = 2;
        /// <summary>
        /// Dash and gap length, in pixels, for outlines of regions that are not fixed.
        /// </summary>
        private static float _dashWidth = 3;
        /// <summary>
        /// Points removed by the latest delete, reinserted at _deleteAreaIndex on delete-undo.
        /// </summary>
        private static List<TuchPoint> _deletePoints = new List<TuchPoint>();
        /// <summary>
        /// Set by the initialize message; every button update goes through this view model.
        /// </summary>
        private static DigitizePreviewViewModel _viewModel = null;
        /// <summary>
        /// Latest rendered preview before rotation, written by Convert and read by the bitmap
        /// request; GetDigitizerAreaBitmap and RotateBitmap leave it alive.
        /// </summary>
        private static Bitmap _digitizerBitmap;
        /// <summary>
        /// The size, colors and rotation flag come from the latest Convert input, and the bitmap
        /// request reuses them.
        /// </summary>
        private static PreviewSize _previewSize;
        private static int _color;
        private static int _digitizerColor;
        private static int _deleteAreaIndex;
        /// <summary>
        /// Set by the initialize, touch and mode messages; None is the view mode, in which Convert
        /// draws no outlines.
        /// </summary>
        private static DigitizerMode _currentMode;
        #endregion

        /// <summary>
        /// Disposing the tokens ends this instance's subscriptions when the instance is finalized;
        /// the static points and bitmap stay, so they outlive any single converter.
        /// </summary>
        ~ByteToBitmapForDigitizerConverter()
        {
            _subscriptionToken?.Dispose();
            _initializeSubscriptionToken?.Dispose();
            _changeModeSubscriptionToken?.Dispose();
            _deleteAreaSubscriptionToken?.Dispose();
            _undoSubscriptionToken?.Dispose();
            _deleteUndoSubscriptionToken?.Dispose();
            _fixSubscriptionToken?.Dispose();
            _requestBitmapSubscriptionToken?.Dispose();
        }

        #region 静的メンバー関数
        /// <summary>
        /// 現在のデジタイズモードに応じてボタンの状態を設定します。
        /// </summary>
        /// <param name="isTouch"></param>
        private static void EditModeProhibition(bool isTouch)
        {

            // isTouch is true after a touch; TwoPoint and MultiPoint then hand off to checks that
            // lock the other modes while a region is unfinished. With false they set the plain
            // layout of the mode.
            switch (_currentMode)
            {
                // ボタンの可用性を制御
                case DigitizerMode.None:
                    // モード
                    _viewModel.ViewModeButton.VisibilityIsSelect = MvxVisibility.Visible;   // 表示
                    _viewModel.EditModeButton.VisibilityIsSelect = MvxVisibility.Hidden;  // 非表示
                    // 選択点
                    _viewModel.TwoPointButton.VisibilityIsSelect = MvxVisibility.Hidden;  // 非表示　
                    _viewModel.TwoPointButton.IsDisable = true; // 無効
                    _viewModel.MultiPointButton.VisibilityIsSelect = MvxVisibility.Hidden;    // 非表示
                    _viewModel.MultiPointButton.IsDisable = true;   // 無効
                    _viewModel.DeleteButton.VisibilityIsSelect = MvxVisibility.Hidden;    // 非表示
                    _viewModel.DeleteButton.IsDisable = true;   // 無効

                    // In view mode edit-end is shown and enabled, and both confirm buttons are
                    // hidden.
                    _viewModel.IsVisibleEditEnd = true;
                    ChangeEditEndButtonState(true);
                    _viewModel.IsVisibleMultiPointFix = false;
                    _viewModel.IsVisibleAreaFix = false;
                    break;
                case DigitizerMode.TwoPoint:
                    if (isTouch)
                    {
                        TwoPointEditModeProhibition();
                    }
                    else
                    {
                        // モード
                        _viewModel.ViewModeButton.VisibilityIsSelect = MvxVisibility.Hidden;  // 非表示
                        _viewModel.EditModeButton.VisibilityIsSelect = MvxVisibility.Visible;   // 表示
                        _viewModel.ViewModeButton.IsDisable = false;    // 無効ではない
                        // 選択点
                        _viewModel.TwoPointButton.VisibilityIsSelect = MvxVisibility.Visible;   // 表示
                        _viewModel.TwoPointButton.IsDisable = false;    // 無効ではない
                        _viewModel.MultiPointButton.VisibilityIsSelect = MvxVisibility.Hidden;    // 非表示
                        _viewModel.MultiPointButton.IsDisable = false;  // 無効ではない
                        _viewModel.DeleteButton.VisibilityIsSelect = MvxVisibility.Hidden;    // 非表示
                        // Delete is offered only when at least one region is fixed; FindLastIndex
                        // returns -1 when none is.
                        if ( _tuchList.FindLastIndex( p => p.IsFix ) == -1 )
                        {
                            _viewModel.DeleteButton.IsDisable = true;   // 無効
                        }
                        else
                        {
                            _viewModel.DeleteButton.IsDisable = false;  // 有効
                        }

                        _viewModel.IsVisibleEditEnd = true;
                        ChangeEditEndButtonState(true);
                        _viewModel.IsVisibleMultiPointFix = false;
                        _viewModel.IsVisibleAreaFix = false;
                    }
                    break;
                case DigitizerMode.MultiPoint:
                    if (isTouch)
                    {
                        MultiPointEditModeProhibition();
                    }
                    else
                    {
                        // モード
                        _viewModel.ViewModeButton.IsDisable = false;    // 無効ではない
                        // 選択点
                        _viewModel.TwoPointButton.VisibilityIsSelect = MvxVisibility.Hidden;  // 非表示
                        _viewModel.TwoPointButton.IsDisable = false;    // 無効ではない
                        _viewModel.MultiPointButton.VisibilityIsSelect = MvxVisibility.Visible;    // 表示
                        _viewModel.MultiPointButton.IsDisable = false;  // 無効ではない
                        _viewModel.DeleteButton.VisibilityIsSelect = MvxVisibility.Hidden;    // 非表示
                        // Same rule as for TwoPoint: Delete needs at least one fixed region.
                        if ( _tuchList.FindLastIndex( p => p.IsFix ) == -1 )
                        {
                            _viewModel.DeleteButton.IsDisable = true;   // 無効
                        }
                        else
                        {
                            _viewModel.DeleteButton.IsDisable = false;  // 有効
                        }

                        _viewModel.IsVisibleEditEnd = true;
                        ChangeEditEndButtonState(true);
                        _viewModel.IsVisibleMultiPointFix = false;
                        _viewModel.IsVisibleAreaFix = false;
                    }
                    break;
                case DigitizerMode.Delete:
                    // モード
                    _viewModel.ViewModeButton.IsDisable = false;    // 無効ではない
                    // 選択点
                    _viewModel.TwoPointButton.VisibilityIsSelect = MvxVisibility.Hidden;  // 非表示
                    _viewModel.TwoPointButton.IsDisable = false;    // 無効ではない
                    _viewModel.MultiPointButton.VisibilityIsSelect = MvxVisibility.Hidden;    // 非表示
                    _viewModel.MultiPointButton.IsDisable = false;
                    _viewModel.DeleteButton.VisibilityIsSelect = MvxVisibility.Visible;    // 表示
                    _viewModel.DeleteButton.IsDisable = false;

                    _viewModel.UndoButton.IsDisable = true; // 無効

                    _viewModel.IsVisibleEditEnd = true;
                    // In Delete mode edit-end stays visible but is greyed out and disabled.
                    ChangeEditEndButtonState(false);
                    _viewModel.IsVisibleMultiPointFix = false;
                    _viewModel.IsVisibleAreaFix = false;
                    break;
                default:
                    break;
            }

            // This check runs for every mode: Undo is enabled only when the last point is not
            // fixed, that is while a region is open or only pre-fixed.
            if ( !_tuchList.Any() )
            {
                _viewModel.UndoButton.IsDisable = true; // 無効
            }
            else if ( _tuchList.Last().IsFix )
            {
                _viewModel.UndoButton.IsDisable = true; // 無効             
            }
            else
            {
                _viewModel.UndoButton.IsDisable = false;    // 有効
            }
        }
        /// <summary>
        /// Nothing more happens when there are no rectangles or the latest corner is already fixed.
        /// The other modes, Delete and edit-end are handled by the count below.
        /// </summary>
        private static void TwoPointEditModeProhibition()
        {
            _viewModel.TwoPointButton.IsDisable = false;
            TuchPoint[] twoPoints = _tuchList.Where(p => p.Mode == DigitizerMode.TwoPoint).ToArray();

            if (twoPoints.Length == 0 || twoPoints.Last().IsFix)
            {
                return;
            }
            // An odd count leaves one corner waiting for its partner, so the other modes and
            // Delete are locked and edit-end is hidden until the rectangle is closed; the area
            // confirm button is shown but disabled.
            if (twoPoints.Length % 2 != 0)
            {
                _viewModel.ViewModeButton.IsDisable = true;
                _viewModel.MultiPointButton.IsDisable = true;
                _viewModel.DeleteButton.IsDisable = true;
                _viewModel.IsVisibleEditEnd = false;
                _viewModel.IsVisibleAreaFix = true;
                ChangeAreaFixButtonState(false);
            }
            else
            {
                // An even count means the rectangle was just closed and is pre-fixed, so the other
                // modes return and the area confirm button becomes usable.
                _viewModel.ViewModeButton.IsDisable = false;
                _viewModel.MultiPointButton.IsDisable = false;
                if (twoPoints.Length == 0)
                {
                    _viewModel.DeleteButton.IsDisable = true;
                }
                else
                {
                    _viewModel.DeleteButton.IsDisable = false;
                }
                ChangeAreaFixButtonState(true);
            }
        }

        /// <summary>
        /// While the latest MultiPoint is not fixed, the other modes and Delete stay locked.
        /// </summary>
        private static void MultiPointEditModeProhibition()
        {
            _viewModel.MultiPointButton.IsDisable = false;
            TuchPoint[] multiPoints = _tuchList.Where(p => p.Mode == DigitizerMode.MultiPoint).ToArray();
            if (multiPoints.Length == 0 || multiPoints.Last().IsFix)
            {
                return;
            }

            // The open polygon is counted in _tuchList from just after the last fixed point.
            // Example: fixed point at index 4 with 8 entries gives start 5 and 3 open points,
            // which enables the multi-point confirm button; fewer than 3 show it greyed, with
            // edit-end and area confirm hidden.
            int multiPointFixIndex = _tuchList.FindLastIndex(p => p.IsFix);
            int multiPointCountStartIndex = multiPointFixIndex == -1 ? 0 : multiPointFixIndex + 1;

            _viewModel.ViewModeButton.IsDisable = true;
            _viewModel.TwoPointButton.IsDisable = true;
            _viewModel.DeleteButton.IsDisable = true;
            if ((_tuchList.Count() - multiPointCountStartIndex) >= 3)
            {
                ChangeMultiPointFixButtonState(true);
            }
            else
            {
                _viewModel.IsVisibleEditEnd = false;
                _viewModel.IsVisibleAreaFix = false;
                _viewModel.IsVisibleMultiPointFix = true;
                ChangeMultiPointFixButtonState(false);
            }

        }

        /// <summary>
        /// When enabled the button has white text on blue; when disabled it has gray text on gray.
        /// </summary>
        private static void ChangeEditEndButtonState ( bool isValid )
        {
            if ( isValid )
            {
                _viewModel.EditEndButtonIsDisable = false;
                _viewModel.EditEndButton.TextColor = _viewModel._textWhite;
                _viewModel.EditEndButton.Background = ButtonColor.blue;
            }
            else
            {
                _viewModel.EditEndButtonIsDisable = true;
                _viewModel.EditEndButton.TextColor = _viewModel._textGray;
                _viewModel.EditEndButton.Background = ButtonColor.gray;
            }
        }

        /// <summary>
        /// When enabled the button has blue text on white; when disabled it has gray text on gray.
        /// The area confirm button below uses the same scheme.
        /// </summary>
        private static void ChangeMultiPointFixButtonState(bool isValid)
        {
            if (isValid)
            {
                _viewModel.MultiPointFixButtonIsDisable = false;
                _viewModel.MultiPointFixButton.TextColor = _viewModel._textBlue;
                _viewModel.MultiPointFixButton.Background = ButtonColor.white;
            }
            else
            {
                _viewModel.MultiPointFixButtonIsDisable = true;
                _viewModel.MultiPointFixButton.TextColor = _viewModel._textGray;
                _viewModel.MultiPointFixButton.Background = ButtonColor.gray;
            }
        }

        private static void ChangeAreaFixButtonState(bool isValid)
        {
            if (isValid)
            {
                _viewModel.AreaFixButtonIsDisable = false;
                _viewModel.AreaFixButton.TextColor = _viewModel._textBlue;
                _viewModel.AreaFixButton.Background = ButtonColor.white;
            }
            else
            {
                _viewModel.AreaFixButtonIsDisable = true;
                _viewModel.AreaFixButton.TextColor = _viewModel._textGray;
                _viewModel.AreaFixButton.Background = ButtonColor.gray;
            }
        }

        /// <summary>
        /// 選択された画像分離領域のインデックスを取得する
        /// </summary>
        /// <param name="twoPoints"></param>
        /// <param name="multiPoints"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static int GetSelectAreaIndex(TuchPoint[] twoPoints, TuchPoint[] multiPoints, float x, float y)
        {
            // Rectangles are tested before polygons, so a touch inside both picks the rectangle.
            int areaIndex = GetTwoPointSelectAreaIndex(twoPoints, x, y);
            if (areaIndex != -1)
            {
                TuchPoint point = twoPoints[areaIndex];
                // The hit index points into the filtered array and is turned back into a _tuchList
                // index by finding the first entry with the same coordinates; two entries with
                // equal coordinates resolve to the earlier one.
                return _tuchList.FindIndex(p => p.X == point.X && p.Y == point.Y);
            }

            areaIndex = GetMultiPointSelectAreaIndex(multiPoints, x, y);
            if (areaIndex != -1)
            {
                TuchPoint point = multiPoints[areaIndex];
                return _tuchList.FindIndex(p => p.X == point.X && p.Y == point.Y);
            }
            return -1;
        }

        /// <summary>
        /// Returns the start index of the last region. An empty list gives -1.
        /// </summary>
        private static int GetLastAreaIndex()
        {
            if (!_tuchList.Any())
            {
                return -1;
            }
            TuchPoint lastPoint = _tuchList[_tuchList.Count - 1];
            // The last point is taken off first so that its own IsFix is not found; the point
            // after the previous fixed point is the start, and then the last point is put back.
            // Example: [A, B fixed, C, D fixed] gives 2, and with no earlier fixed point the
            // result is 0.
            _tuchList.RemoveAt(_tuchList.Count - 1);
            int lastPointIndex = _tuchList.FindLastIndex(p => p.IsFix) + 1;

            _tuchList.Add(lastPoint);
            return lastPointIndex;
        }

        /// <summary>
        /// Hit test for polygons. Coordinates are scaled by 1000 and truncated to ints because
        /// Region works on integer pixels, which gives a precision of 0.001 of the preview: 0.4567
        /// becomes 456.
        /// </summary>
        private static int GetMultiPointSelectAreaIndex(TuchPoint[] points, float xF, float yF)
        {
            int parm = 1000;

            int x = (int)(xF * parm);
            int y = (int)(yF * parm);
            for (int i = 0; i < points.Length; i++)
            {
                Path path = new Path();
                path.MoveTo(points[i].X * parm, points[i].Y * parm);
                // The inner loop advances the outer i, so each pass uses up one polygon: its start
                // point plus every following point up to and including the first fixed one.
                int startIndex = i;
                List<TuchPoint> areaPoints = new List<TuchPoint>();
                for (i++; i < points.Length; i++)
                {
                    areaPoints.Add(points[i]);
                    if (points[i].IsFix)
                    {
                        break;
                    }
                }
                foreach (TuchPoint point in areaPoints)
                {
                    path.LineTo(point.X * parm, point.Y * parm);
                }
                path.Close();

                Region pathRegion = new Region();
                RectF bounds = new RectF();
                path.ComputeBounds(bounds, true);
                // Region.SetPath needs a clip region; the path's own bounds, truncated to ints,
                // are used so the whole polygon can count.
                pathRegion.SetPath(path, new Region((int)bounds.Left, (int)bounds.Top, (int)bounds.Right, (int)bounds.Bottom));
                // A touch exactly equal to the point where the run ended also counts. The returned
                // value is the polygon's start index in points.
                if (pathRegion.Contains(x, y) || (points[i].X == xF && points[i].Y == yF))
                {
                    return startIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// タッチ位置を含む2点選択領域のインデックスを返す
        /// </summary>
        /// <param name="points"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static int GetTwoPointSelectAreaIndex(TuchPoint[] points, float x, float y)
        {
            // Pairs are read as (0,1), (2,3) and so on, and a single trailing corner is skipped.
            // Sorting the coordinates keeps the RectF valid whichever corner came first.
            for (int i = 0; i + 1 < points.Length; i += 2)
            {
                float pointX1 = points[i].X < points[i + 1].X ? points[i].X : points[i + 1].X;
                float pointX2 = points[i].X < points[i + 1].X ? points[i + 1].X : points[i].X;
                float pointY1 = points[i].Y < points[i + 1].Y ? points[i].Y : points[i + 1].Y;
                float pointY2 = points[i].Y < points[i + 1].Y ? points[i + 1].Y : points[i].Y;
                RectF rectF = new RectF(pointX1, pointY1, pointX2, pointY2);
                // Android's RectF.Contains rejects points on the right and bottom edges and all
                // points of an empty rectangle, so an exact hit on the second corner is accepted
                // separately. The returned value is the first corner's index in points.
                if (rectF.Contains(x, y) || (points[i + 1].X == x && points[i + 1].Y == y))
                {
                    return i;
                }
            }
            return -1;
        }


        private static bool IsPathIntersect(TuchPoint[] points, TuchPoint newPoint)
        {
            // With fewer than two points there is no edge to cross.
            if (points.Length < 2)
            {
                return false;
            }
            // The tested segment runs from the last existing point to newPoint, against each edge
            // of the open polygon.
            PointF start = new PointF(points[points.Length - 1].X, points[points.Length - 1].Y);
            PointF end = new PointF(newPoint.X, newPoint.Y);
            // The open polygon starts just after the last pre-fixed point; FindLastIndex gives -1
            // when no polygon is closed, so it then starts at 0.
            int startIndex = points.ToList().FindLastIndex(p => p.IsPreFix) + 1;
            // The edge ending at the last point shares an endpoint with the tested segment; that
            // gives t = 0 in IsIntersect, so this edge alone never reports a crossing.
            for (int i = startIndex; i < points.Length - 1; i++)
            {
                PointF c = new PointF(points[i].X, points[i].Y);
                PointF d = new PointF(points[i + 1].X, points[i + 1].Y);
                if (IsIntersect(c, d, start, end))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Proper-crossing test with cross products. s and t tell on which side of line cd the
        /// points a and b lie, and p and q tell the sides of c and d relative to line ab. The
        /// segments cross only when both products are negative, so touching or collinear cases
        /// return false. Example: a(0,0), b(2,2), c(0,2), d(2,0) give s = 4, t = -4, p = -4, q = 4,
        /// so the result is true.
        /// </summary>
        private static bool IsIntersect(PointF a, PointF b, PointF c, PointF d)
        {
            float s, t;
            s = (c.X - d.X) * (a.Y - c.Y) + (c.Y - d.Y) * (c.X - a.X);
            t = (c.X - d.X) * (b.Y - c.Y) + (c.Y - d.Y) * (c.X - b.X);

            float p, q;
            p = (a.X - b.X) * (c.Y - a.Y) + (a.Y - b.Y) * (a.X - c.X);
            q = (a.X - b.X) * (d.Y - a.Y) + (a.Y - b.Y) * (a.X - d.X);

            return p * q < 0 && s * t < 0;
        }

        /// <summary>
        /// 指定された画像分離領域のビットマップを返す
        /// </summary>
        /// <param name="bitmap">画像分離するビットマップ</param>
        /// <param name="color">画像の濃さ</param>
        /// <param name="digitizeColor">画像分離領域の色</param>
        /// <returns></returns>
        private static Bitmap GetDigitizerAreaBitmap(Bitmap bitmap, int color, int digitizeColor)
        {
            // Builds the mask: the copy is painted over with color, then each rectangle and
            // polygon is filled with digitizeColor on top.
            Bitmap resultBitmap = bitmap.Copy(Bitmap.Config.Argb8888, true);
            Canvas canvas = new Canvas(resultBitmap);
            canvas.DrawColor(new Color(color));
            Paint paint = new Paint { Color = new Color(digitizeColor), StrokeWidth = 1 };

            TuchPoint[] twoPoints = _tuchList.Where(point => point.Mode == DigitizerMode.TwoPoint).ToArray();
            TuchPoint[] multiPoints = _tuchList.Where(point => point.Mode == DigitizerMode.MultiPoint).ToArray();

            try
            {
                if (twoPoints.Any())
                {
                    // Rectangles are filled first and polygons after them, so where they overlap
                    // the polygon fill is drawn last.
                    GetDigitizerTwoPointAreaBitmap(ref bitmap, twoPoints, ref canvas, ref paint);
                }
                if (multiPoints.Any())
                {
                    GetDigitizerMultiPointAreaBitmap(ref bitmap, multiPoints, ref canvas, ref paint);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                paint.Reset();
                paint.Dispose();
                // The input is recycled only when it is not the cached preview. The request
                // handler passes the cached one, which has to stay for later requests.
                if (bitmap != _digitizerBitmap)
                {
                    bitmap.Recycle();
                    bitmap.Dispose();
                }
                canvas.Dispose();
            }
            return resultBitmap;
        }

        /// <summary>
        /// Fills each complete pair as an axis-aligned rectangle in canvas pixels, including a
        /// rectangle that is only pre-fixed; a single trailing corner is ignored.
        /// </summary>
        private static void GetDigitizerTwoPointAreaBitmap(ref Bitmap bitmap, TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            for (int i = 0; i + 1 < points.Length; i += 2)
            {
                int x1 = points[i].X < points[i + 1].X ? (int)(points[i].X * canvas.Width) : (int)(points[i + 1].X * canvas.Width);
                int x2 = points[i].X < points[i + 1].X ? (int)(points[i + 1].X * canvas.Width) : (int)(points[i].X * canvas.Width);
                int y1 = points[i].Y < points[i + 1].Y ? (int)(points[i].Y * canvas.Height) : (int)(points[i + 1].Y * canvas.Height);
                int y2 = points[i].Y < points[i + 1].Y ? (int)(points[i + 1].Y * canvas.Height) : (int)(points[i].Y * canvas.Height);
                paint.SetStyle(Paint.Style.Fill);
                canvas.DrawRect(new Rect(x1, y1, x2, y2), paint);
            }
        }

        /// <summary>
        /// Splits the points into runs that end at each pre-fixed point and fills each run as a
        /// closed polygon; the last run is filled even when it has no pre-fixed end.
        /// </summary>
        private static void GetDigitizerMultiPointAreaBitmap(ref Bitmap bitmap, TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            for (int i = 0; i < points.Length; i++)
            {
                Path path = new Path();
                int x = (int)(points[i].X * canvas.Width);
                int y = (int)(points[i].Y * canvas.Height);
                path.MoveTo(x, y);
                List<TuchPoint> areaPoints = new List<TuchPoint>();
                for (i++; i < points.Length; i++)
                {
                    areaPoints.Add(points[i]);
                    if (points[i].IsPreFix)
                    {
                        break;
                    }
                }
                foreach (TuchPoint point in areaPoints)
                {
                    int areaX = (int)(point.X * canvas.Width);
                    int areaY = (int)(point.Y * canvas.Height);
                    path.LineTo(areaX, areaY);
                    canvas.DrawRect(new Rect(areaX, areaY, areaX, areaY), paint);
                }
                path.Close();
                paint.SetStyle(Paint.Style.Fill);
                canvas.DrawPath(path, paint);
            }
        }
        #endregion

        #region Convertメソッド
        protected override Bitmap Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.Length == 0)
            {
                return null;
            }
            // The input is read as [PreviewSize, int base color, int region color, bool rotate,
            // int[] ARGB pixels of WidthPx * HeightPx]; these casts are outside the try, while
            // failures inside it return null.
            _previewSize = (PreviewSize)value[0];
            _color = (int)value[1];
            _digitizerColor = (int)value[2];
            _isRotate = (bool)value[3];
            try
            {
                // A fresh bitmap is built from the pixels. Each stage below recycles the bitmap it
                // receives and returns a new one, except DrawSelectArea when nothing is selected.
                Bitmap bitmap = Bitmap.CreateBitmap(_previewSize.WidthPx, _previewSize.HeightPx, Bitmap.Config.Argb8888);
                bitmap.SetPixels((int[])value[4], 0, _previewSize.WidthPx, 0, 0, _previewSize.WidthPx, _previewSize.HeightPx);
                TuchPoint[] twoPoints = _tuchList.Where(point => point.Mode == DigitizerMode.TwoPoint).ToArray();
                TuchPoint[] multiPoints = _tuchList.Where(point => point.Mode == DigitizerMode.MultiPoint).ToArray();
                Bitmap tempBitmap = DrawDigitizeColor(bitmap, twoPoints, multiPoints, _color, _digitizerColor);
                // View mode shows only the tint; edit modes add outlines and then the selection
                // highlight.
                if (_currentMode == DigitizerMode.None)
                {
                    _digitizerBitmap = tempBitmap;
                }
                else
                {
                    Bitmap lineBitmap = DrawAreaLine(tempBitmap, twoPoints, multiPoints);
                    _digitizerBitmap = DrawSelectArea(lineBitmap, twoPoints, multiPoints);
                }

                // The rotated copy goes to the view, while the unrotated one stays cached because
                // touch mapping and the mask request work in unrotated fractions.
                if (_isRotate)
                {
                    return RotateBitmap(_digitizerBitmap, _previewSize.WidthPx, _previewSize.HeightPx);
                }
            }
            catch { return null; }
            return _digitizerBitmap;
        }

        /// <summary>
        /// 現在のデジタイズモードに応じて画像を濃さを変えて返す
        /// </summary>
        /// <param name="bitmap">元の画像</param>
        /// <param name="twoPoints">2点選択モードのタッチ位置</param>
        /// <param name="multiPoints">n点選択モードのタッチ位置</param>
        /// <param name="color">画像分離領域以外の色</param>
        /// <param name="digitizeColor">画像分類領域の色</param>
        /// <returns></returns>
        private Bitmap DrawDigitizeColor(Bitmap bitmap, TuchPoint[] twoPoints, TuchPoint[] multiPoints, int color, int digitizeColor)
        {
            // Draws the image on white through a SrcAtop color filter, which for an opaque color
            // repaints each pixel with that color while keeping its alpha. Each region is then
            // redrawn through a second filter in digitizeColor, clipped to that region.
            Bitmap resultBitmap = bitmap.Copy(Bitmap.Config.Argb8888, true);
            Canvas canvas = new Canvas(resultBitmap);
            canvas.DrawColor(Color.White);
            Paint paint = new Paint();
            var filter = new PorterDuffColorFilter(new Color(color), PorterDuff.Mode.SrcAtop);
            paint.SetColorFilter(filter);
            canvas.DrawBitmap(bitmap, 0, 0, paint);
            filter = new PorterDuffColorFilter(new Color(digitizeColor), PorterDuff.Mode.SrcAtop);
            paint.SetColorFilter(filter);

            try
            {
                if (twoPoints.Any())
                {
                    DrawTwoPointDigitizeColor(ref bitmap, twoPoints, ref canvas, ref paint);
                }
                if (multiPoints.Any())
                {
                    DrawMultiPointDigitizeColor(ref bitmap, multiPoints, ref canvas, ref paint);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                paint.Reset();
                paint.Dispose();
                filter.Dispose();
                // The input bitmap is recycled here, so callers cannot use it after this call.
                bitmap.Recycle();
                bitmap.Dispose();
                canvas.Dispose();
            }
            return resultBitmap;
        }

        /// <summary>
        /// 2点選択モード時の現在のデジタイズモードに応じて画像を濃さを変えて返す
        /// </summary>
        /// <param name="bitmap">元の画像</param>
        /// <param name="points">2点選択モードのタッチ位置</param>
        /// <param name="canvas"></param>
        /// <param name="paint"></param>
        /// <returns></returns>
        private void DrawTwoPointDigitizeColor(ref Bitmap bitmap, TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            // Clips to each complete pair's rectangle and redraws the source through the
            // region-color filter the caller set. Save and Restore keep each clip from carrying
            // over to the next region.
            for (int i = 0; i + 1 < points.Length; i += 2)
            {
                int x1 = points[i].X < points[i + 1].X ? (int)(points[i].X * canvas.Width) : (int)(points[i + 1].X * canvas.Width);
                int x2 = points[i].X < points[i + 1].X ? (int)(points[i + 1].X * canvas.Width) : (int)(points[i].X * canvas.Width);
                int y1 = points[i].Y < points[i + 1].Y ? (int)(points[i].Y * canvas.Height) : (int)(points[i + 1].Y * canvas.Height);
                int y2 = points[i].Y < points[i + 1].Y ? (int)(points[i + 1].Y * canvas.Height) : (int)(points[i].Y * canvas.Height);
                Path path = new Path();
                path.MoveTo(x1, y1);
                path.LineTo(x1, y2);
                path.LineTo(x2, y2);
                path.LineTo(x2, y1);
                path.Close();
                canvas.Save();
                canvas.ClipPath(path);
                canvas.DrawBitmap(bitmap, 0, 0, paint);
                canvas.Restore();
            }
        }

        /// <summary>
        /// N点選択モード時の現在のデジタイズモードに応じて画像を濃さを変えて返す
        /// </summary>
        /// <param name="bitmap">元の画像</param>
        /// <param name="points">N点選択モードのタッチ位置</param>
        /// <param name="canvas"></param>
        /// <param name="paint"></param>
        /// <returns></returns>
        private void DrawMultiPointDigitizeColor(ref Bitmap bitmap, TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            // Redraws the image inside each closed polygon. A run goes from a start point to the
            // first fixed point; if its last point is not pre-fixed, the polygon is still open and
            // the loop stops, so that polygon is not tinted. Example: fixed polygon 0 to 3
            // followed by open points 4 and 5 tints the first and stops at the second.
            for (int i = 0; i + 1 < points.Length; i++)
            {
                Path path = new Path();
                path.MoveTo(points[i].X * canvas.Width, points[i].Y * canvas.Height);

                List<TuchPoint> newPoints = new List<TuchPoint>();
                for (i++; i < points.Length; i++)
                {
                    newPoints.Add(points[i]);
                    if (points[i].IsFix)
                    {
                        break;
                    }
                }
                if (!newPoints[newPoints.Count - 1].IsPreFix)
                {
                    break;
                }
                foreach (TuchPoint point in newPoints)
                {
                    path.LineTo(point.X * canvas.Width, point.Y * canvas.Height);
                }
                path.Close();
                canvas.Save();
                canvas.ClipPath(path);
                canvas.DrawBitmap(bitmap, 0, 0, paint);
                canvas.Restore();
            }
        }

        /// <summary>
        /// 編集モード時の画像分離領域の線を描く
        /// </summary>
        /// <param name="bitmap">元のビットマップ</param>
        /// <param name="twoPoints">2点選択モードのタッチ位置</param>
        /// <param name="multiPoints">n点選択モードのタッチ位置</param>
        /// <returns></returns>
        private Bitmap DrawAreaLine(Bitmap bitmap, TuchPoint[] twoPoints, TuchPoint[] multiPoints)
        {
            Bitmap resultBitmap = bitmap.Copy(Bitmap.Config.Argb8888, true);
            Canvas canvas = new Canvas(resultBitmap);
            // The paint starts in the passive color; DrawMultiPointLine switches it per run.
            Paint paint = new Paint { Color = _passiveAreaColor, StrokeWidth = _lineWidth };
            try
            {
                if (twoPoints.Any())
                {
                    DrawTwoPointLine(twoPoints, ref canvas, ref paint);
                }
                if (multiPoints.Any())
                {
                    DrawMultiPointLine(multiPoints, ref canvas, ref paint);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                paint.Reset();
                paint.Dispose();
                bitmap.Recycle();
                bitmap.Dispose();
                canvas.Dispose();
            }
            return resultBitmap;
        }

        private void DrawTwoPointLine(TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            try
            {
                for (int i = 0; i + 1 < points.Length; i += 2)
                {
                    // Only rectangles whose second corner is fixed are drawn here, with filled
                    // corner squares and a solid outline; an unfixed one appears only through the
                    // selection highlight.
                    if (points[i + 1].IsFix)
                    {
                        var minX = points[i].X < points[i + 1].X ? (points[i].X * canvas.Width) : points[i + 1].X * canvas.Width;
                        var maxX = points[i].X < points[i + 1].X ? points[i + 1].X * canvas.Width : (points[i].X * canvas.Width);
                        var minY = points[i].Y < points[i + 1].Y ? (points[i].Y * canvas.Height) : (points[i + 1].Y * canvas.Height);
                        var maxY = points[i].Y < points[i + 1].Y ? points[i + 1].Y * canvas.Height : (points[i].Y * canvas.Height);
                        int x1 = (int)minX;
                        int x2 = (int)maxX;
                        int y1 = (int)minY;
                        int y2 = (int)maxY;
                        paint.SetStyle(Paint.Style.FillAndStroke);
                        canvas.DrawRect(new Rect(x1 - _lineWidth, y1 - _lineWidth, x1 + _lineWidth, y1 + _lineWidth), paint);
                        canvas.DrawRect(new Rect(x1 - _lineWidth, y2 - _lineWidth, x1 + _lineWidth, y2 + _lineWidth), paint);
                        canvas.DrawRect(new Rect(x2 - _lineWidth, y1 - _lineWidth, x2 + _lineWidth, y1 + _lineWidth), paint);
                        canvas.DrawRect(new Rect(x2 - _lineWidth, y2 - _lineWidth, x2 + _lineWidth, y2 + _lineWidth), paint);
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawRect(new Rect(x1, y1, x2, y2), paint);
                    }
                }
                // 仮点があれば描画する
                if (points.Length % 2 != 0)
                {
                    int x = (int)(points[points.Length - 1].X * canvas.Width);
                    int y = (int)(points[points.Length - 1].Y * canvas.Height);
                    Paint pointPaint = new Paint { Color = _pointFillColor, StrokeWidth = _lineWidth };
                    pointPaint.SetStyle(Paint.Style.Fill);
                    canvas.DrawRect(new Rect(x - _lineWidth, y - _lineWidth, x + _lineWidth, y + _lineWidth), pointPaint);

                    Paint pointLinePaint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };
                    pointLinePaint.SetStyle(Paint.Style.Stroke);
                    canvas.DrawRect(new Rect(x - _lineWidth, y - _lineWidth, x + _lineWidth, y + _lineWidth), pointLinePaint);

                    pointPaint.Reset();
                    pointPaint.Dispose();
                    pointLinePaint.Reset();
                    pointLinePaint.Dispose();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void DrawMultiPointLine(TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            try
            {
                // Runs are split as in the hit test: each goes from a start point to the first
                // fixed point. A fixed run is closed with a solid outline in the passive color, a
                // pre-fixed run is closed and dashed, and an open run is dashed and left open,
                // both in the active color.
                for (int i = 0; i < points.Length; i++)
                {
                    Path path = new Path();
                    var startX = (int)(points[i].X * canvas.Width);
                    var startY = (int)(points[i].Y * canvas.Height);
                    path.MoveTo(startX, startY);
                    List<TuchPoint> newPoints = new List<TuchPoint>();
                    for (i++; i < points.Length; i++)
                    {
                        newPoints.Add(points[i]);
                        if (points[i].IsFix)
                        {
                            break;
                        }
                    }

                    paint.Color = _activeAreaColor;
                    if (newPoints.Any())
                    {
                        if (newPoints[newPoints.Count - 1].IsFix)
                        {
                            paint.Color = _passiveAreaColor;
                        }
                    }
                    if (newPoints.Any())
                    {
                        foreach (TuchPoint point in newPoints)
                        {
                            int x = (int)(point.X * canvas.Width);
                            int y = (int)(point.Y * canvas.Height);
                            path.LineTo(x, y);
                        }
                        if (newPoints[newPoints.Count - 1].IsFix)
                        {
                            path.Close();
                        }
                        else if (newPoints[newPoints.Count - 1].IsPreFix)
                        {
                            paint.SetPathEffect(new DashPathEffect(new[] { _dashWidth, _dashWidth }, 0));
                            path.Close();
                        }
                        else
                        {
                            paint.SetPathEffect(new DashPathEffect(new[] { _dashWidth, _dashWidth }, 0));
                        }
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawPath(path, paint);

                        // Each vertex gets a fill-color square, outlined in the active color, or
                        // covered by a filled passive square when the run is fixed.
                        foreach (TuchPoint point in newPoints)
                        {
                            int x = (int)(point.X * canvas.Width);
                            int y = (int)(point.Y * canvas.Height);
                            Paint pointPaint = new Paint { Color = _pointFillColor, StrokeWidth = _lineWidth };
                            pointPaint.SetStyle(Paint.Style.Fill);
                            canvas.DrawRect(new Rect(x - _lineWidth, y - _lineWidth, x + _lineWidth, y + _lineWidth), pointPaint);

                            Paint pointLinePaint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };
                            if (paint.Color == _passiveAreaColor)
                            {
                                pointLinePaint.Color = _passiveAreaColor;
                                pointLinePaint.SetStyle(Paint.Style.FillAndStroke);
                            }
                            else
                            {
                                pointLinePaint.SetStyle(Paint.Style.Stroke);
                            }
                            canvas.DrawRect(new Rect(x - _lineWidth, y - _lineWidth, x + _lineWidth, y + _lineWidth), pointLinePaint);
                            pointPaint.Reset();
                            pointPaint.Dispose();
                            pointLinePaint.Reset();
                            pointLinePaint.Dispose();
                        }
                    }
                    // The start point is drawn the same way after the run, and also when the run
                    // is a single point with no edges.
                    Paint startPointPaint = new Paint { Color = _pointFillColor, StrokeWidth = _lineWidth };
                    startPointPaint.SetStyle(Paint.Style.Fill);
                    canvas.DrawRect(new Rect(startX - _lineWidth, startY - _lineWidth, startX + _lineWidth, startY + _lineWidth), startPointPaint);

                    Paint startPointLinePaint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };
                    if (paint.Color == _passiveAreaColor)
                    {
                        startPointLinePaint.Color = _passiveAreaColor;
                        startPointLinePaint.SetStyle(Paint.Style.FillAndStroke);
                    }
                    else
                    {
                        startPointLinePaint.SetStyle(Paint.Style.Stroke);
                    }

                    canvas.DrawRect(new Rect(startX - _lineWidth, startY - _lineWidth, startX + _lineWidth, startY + _lineWidth), startPointLinePaint);

                    startPointPaint.Reset();
                    startPointPaint.Dispose();
                    startPointLinePaint.Reset();
                    startPointLinePaint.Dispose();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 編集モードで選択している画像分離領域を強調表示する
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="twoPoints"></param>
        /// <param name="multiPoints"></param>
        /// <returns></returns>
        private Bitmap DrawSelectArea(Bitmap bitmap, TuchPoint[] twoPoints, TuchPoint[] multiPoints)
        {

            // With nothing selected the input is returned as it is and not recycled, since it
            // becomes the result.
            if (_selectAreaIndex == -1)
            {
                return bitmap;
            }
            Bitmap resultBitmap = bitmap.Copy(Bitmap.Config.Argb8888, true);
            Canvas canvas = new Canvas(resultBitmap);
            Paint paint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };

            try
            {
                // Which highlight is drawn depends on the mode of the selected region's first
                // point.
                if (twoPoints.Any() && _tuchList[_selectAreaIndex].Mode == DigitizerMode.TwoPoint)
                {
                    DrawSelectTwoPointArea(twoPoints, ref canvas, ref paint);
                }
                if (multiPoints.Any() && _tuchList[_selectAreaIndex].Mode == DigitizerMode.MultiPoint)
                {
                    DrawSelectMultiPointArea(multiPoints, ref canvas, ref paint);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                paint.Reset();
                paint.Dispose();
                bitmap.Recycle();
                bitmap.Dispose();
                canvas.Dispose();
            }
            return resultBitmap;
        }

        /// <summary>
        /// 2点選択モード時の選択範囲を強調表示して返す
        /// </summary>
        /// <param name="points"></param>
        /// <param name="canvas"></param>
        /// <param name="paint"></param>
        private void DrawSelectTwoPointArea(TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            // Finds the selected first corner in the TwoPoint list by its coordinates. A fixed
            // rectangle was already drawn by DrawAreaLine, so only a pre-fixed one gets the dashed
            // outline and corner squares here.
            int selectIndex = points.ToList().FindIndex(p => p.X == _tuchList[_selectAreaIndex].X && p.Y == _tuchList[_selectAreaIndex].Y);
            if (points[selectIndex + 1].IsFix)
            {
                return;
            }
            var minX = points[selectIndex].X < points[selectIndex + 1].X ? points[selectIndex].X * canvas.Width : points[selectIndex + 1].X * canvas.Width;
            var maxX = points[selectIndex].X < points[selectIndex + 1].X ? points[selectIndex + 1].X * canvas.Width : points[selectIndex].X * canvas.Width;
            var minY = points[selectIndex].Y < points[selectIndex + 1].Y ? points[selectIndex].Y * canvas.Height : points[selectIndex + 1].Y * canvas.Height;
            var maxY = points[selectIndex].Y < points[selectIndex + 1].Y ? points[selectIndex + 1].Y * canvas.Height : points[selectIndex].Y * canvas.Height;
            int x1 = (int)minX;
            int x2 = (int)maxX;
            int y1 = (int)minY;
            int y2 = (int)maxY;

            paint.SetPathEffect(new DashPathEffect(new[] { _dashWidth, _dashWidth }, 0));
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawRect(new Rect(x1, y1, x2, y2), paint);

            Paint pointPaint = new Paint { Color = _pointFillColor, StrokeWidth = _lineWidth };
            pointPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawRect(new Rect(x1 - _lineWidth, y1 - _lineWidth, x1 + _lineWidth, y1 + _lineWidth), pointPaint);
            canvas.DrawRect(new Rect(x1 - _lineWidth, y2 - _lineWidth, x1 + _lineWidth, y2 + _lineWidth), pointPaint);
            canvas.DrawRect(new Rect(x2 - _lineWidth, y1 - _lineWidth, x2 + _lineWidth, y1 + _lineWidth), pointPaint);
            canvas.DrawRect(new Rect(x2 - _lineWidth, y2 - _lineWidth, x2 + _lineWidth, y2 + _lineWidth), pointPaint);

            Paint pointLinePaint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };
            pointLinePaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawRect(new Rect(x1 - _lineWidth, y1 - _lineWidth, x1 + _lineWidth, y1 + _lineWidth), pointLinePaint);
            canvas.DrawRect(new Rect(x1 - _lineWidth, y2 - _lineWidth, x1 + _lineWidth, y2 + _lineWidth), pointLinePaint);
            canvas.DrawRect(new Rect(x2 - _lineWidth, y1 - _lineWidth, x2 + _lineWidth, y1 + _lineWidth), pointLinePaint);
            canvas.DrawRect(new Rect(x2 - _lineWidth, y2 - _lineWidth, x2 + _lineWidth, y2 + _lineWidth), pointLinePaint);

            pointPaint.Reset();
            pointPaint.Dispose();
            pointLinePaint.Reset();
            pointLinePaint.Dispose();
        }

        /// <summary>
        /// n点選択モード時の選択範囲を強調表示して返す
        /// </summary>
        /// <param name="points"></param>
        /// <param name="canvas"></param>
        /// <param name="paint"></param>
        private void DrawSelectMultiPointArea(TuchPoint[] points, ref Canvas canvas, ref Paint paint)
        {
            // Walks from the selected start to the polygon's pre-fixed closing point; if that
            // point is also fixed, DrawMultiPointLine has already drawn the polygon and nothing is
            // added. An open polygon with no pre-fixed point is closed here only for the dashed
            // highlight.
            int selectIndex = points.ToList().FindIndex(p => p.X == _tuchList[_selectAreaIndex].X && p.Y == _tuchList[_selectAreaIndex].Y);
            Path path = new Path();
            var startX = (int)(points[selectIndex].X * canvas.Width);
            var startY = (int)(points[selectIndex].Y * canvas.Height);
            path.MoveTo(startX, startY);
            List<TuchPoint> newPoints = new List<TuchPoint>();
            for (selectIndex++; selectIndex < points.Length; selectIndex++)
            {
                newPoints.Add(points[selectIndex]);
                if (points[selectIndex].IsPreFix)
                {
                    if (points[selectIndex].IsFix)
                    {
                        return;
                    }
                    break;
                }
            }

            foreach (TuchPoint point in newPoints)
            {
                int x = (int)(point.X * canvas.Width);
                int y = (int)(point.Y * canvas.Height);
                path.LineTo(x, y);
            }
            path.Close();
            paint.SetPathEffect(new DashPathEffect(new[] { _dashWidth, _dashWidth }, 0));
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawPath(path, paint);

            Paint startPointPaint = new Paint { Color = _pointFillColor, StrokeWidth = _lineWidth };
            startPointPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawRect(new Rect(startX - _lineWidth, startY - _lineWidth, startX + _lineWidth, startY + _lineWidth), startPointPaint);
            Paint startLinePaint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };
            if (paint.Color == _passiveAreaColor)
            {
                startLinePaint.Color = _passiveAreaColor;
                startLinePaint.SetStyle(Paint.Style.FillAndStroke);
            }
            else
            {
                startLinePaint.SetStyle(Paint.Style.Stroke);
            }

            canvas.DrawRect(new Rect(startX - _lineWidth, startY - _lineWidth, startX + _lineWidth, startY + _lineWidth), startLinePaint);

            startPointPaint.Reset();
            startPointPaint.Dispose();
            startLinePaint.Reset();
            startLinePaint.Dispose();

            foreach (TuchPoint point in newPoints)
            {
                int x = (int)(point.X * canvas.Width);
                int y = (int)(point.Y * canvas.Height);
                Paint pointPaint = new Paint { Color = _pointFillColor, StrokeWidth = _lineWidth };
                pointPaint.SetStyle(Paint.Style.Fill);
                canvas.DrawRect(new Rect(x - _lineWidth, y - _lineWidth, x + _lineWidth, y + _lineWidth), pointPaint);

                Paint pointLinePaint = new Paint { Color = _activeAreaColor, StrokeWidth = _lineWidth };
                if (paint.Color == _passiveAreaColor)
                {
                    pointLinePaint.Color = _passiveAreaColor;
                    pointLinePaint.SetStyle(Paint.Style.FillAndStroke);
                }
                else
                {
                    pointLinePaint.SetStyle(Paint.Style.Stroke);
                }
                canvas.DrawRect(new Rect(x - _lineWidth, y - _lineWidth, x + _lineWidth, y + _lineWidth), pointLinePaint);
                pointPaint.Reset();
                pointPaint.Dispose();
                pointLinePaint.Reset();
                pointLinePaint.Dispose();
            }
        }
        /// <summary>
        /// ビットマップを90度回転する
        /// </summary>
        /// <param name="bitmap">もとのビットマップ</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns>回転したビットマップ</returns>
        private Bitmap RotateBitmap(Bitmap bitmap, int width, int height)
        {
            // Rotates 90 degrees with filtering. width and height are the source size, so the
            // result is height wide and width tall.
            try
            {
                Matrix matrix = new Matrix();
                matrix.PreRotate(90);
                Bitmap newBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, true);
                // The source is recycled unless it is the cached preview; Convert passes the
                // cached one, which has to stay for the mask request.
                if (bitmap != _digitizerBitmap)
                {
                    bitmap.Recycle();
                    bitmap.Dispose();
                }

                matrix.Dispose();
                return newBitmap;
            }
            catch
            {
                // Rethrows so that Convert's catch turns the failure into a null result.
                throw;
            }
        }
        #endregion
    }
}
