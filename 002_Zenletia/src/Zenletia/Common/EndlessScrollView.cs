/*
 * Vertical list that shows a long data list with a fixed pool of recycled GridItemBase clones.
 * Refresh builds the pool in a coroutine, one clone per frame, then _refresh fills the first items
 * from the data. Each Update compares the view's y with the previous frame. An item that has
 * passed a marker above or below the clip area moves to the opposite end with the next or previous
 * entry. _index_item_head and _index_data_head track the top item, and scrollV jumps to a row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenletia.Common
{
    public class EndlessScrollView : UIScrollView
    {
        public delegate void CallBackOnClickItem(GridItemBase item);
        public CallBackOnClickItem OnClickItem;

        public UIGrid grid;
        public GridItemBase item_origin;
        /// <summary>
        /// A new pool size takes effect only when the pool is built, which happens on first
        /// initialization or in RefreshAgain.
        /// </summary>
        private int _nItemPoolCount = 7;

        private IList _datas;
        private GridItemBase[] _items;
        private bool _is_initialized;

        /// <summary>
        /// Pool slot of the topmost item. It moves circularly, and the bottom item is the slot
        /// before it.
        /// </summary>
        private int _index_item_head;
        /// <summary>
        /// Data index shown by the head item. The bottom item shows this value plus the pool size
        /// minus one.
        /// </summary>
        private int _index_data_head;
        private float _cell_width;
        private float _cell_height;
        private Vector4 _clipping;

        private GameObject _looping_top;
        private GameObject _looping_bottom;
        private GridItemBase _item;
        private GridItemBase _item_target;
        private float _pos_y_prev;
        private float _pos_y_current;
        /// <summary>
        /// Stays NaN until the first Update after initialization, which reads the markers' world y
        /// once.
        /// </summary>
        private float _limit_top = float.NaN;
        private float _limit_bottom = float.NaN;

        private int _data_nums;
        private int _diff_index;
        private int _update_count;
        /// <summary>
        /// -1 means no pending scroll. A row set before initialization is applied at the end of
        /// _refresh.
        /// </summary>
        private int _scroll_v = -1;
        private float _origin_scroll_v;

        public bool IS_INITIALIZED { get { return _is_initialized; } set { _is_initialized = value;} }

        public int scrollV { get {return _scroll_v; } set { _scroll_v = value; if (_is_initialized) _scroll(_scroll_v); }}
        public void OnDestroy()
        {
            Reset();
            _datas = null;
            if (_items != null)
                _items.Initialize();
            _looping_top = null;
            _looping_bottom = null;
            _item = null;
            _item_target = null;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public IList List
        {
            get { return _datas; }
            set
            {
                // Clear empties the previously assigned list object itself, so a list the caller
                // still holds is emptied too. A null value only clears that list and keeps it
                // assigned.
                if (_datas != null)
                    _datas.Clear();
                if (null == value)
                    return;

                _datas = value;
            }
        }

        public void AddData(object m)
        {
            if (_datas == null)
                _datas = new List<object>();

            _datas.Add(m);
        }

        public void Refresh()
        {
            Refresh(_nItemPoolCount);
        }

        public void Refresh(int nItemPoolCount)
        {
            _nItemPoolCount = nItemPoolCount;
            // Initialization runs as a coroutine that _refresh waits for, so Refresh may be called
            // right after setting data.
            if (!_is_initialized)
			    _init();
            if (_datas == null || _datas.Count == 0)
                return;
            StartCoroutine(_refresh());
        }

        public void RefreshAgain()
        {
            // Destroys every pooled item and rebuilds the pool with the current pool count. This
            // needs a fully built pool from an earlier initialization, because every slot is
            // dereferenced.
            for (int i = 0; i < _items.Length; i++)
            {
                GameObject.Destroy(_items[i].gameObject);
                _items[i] = null;
            }
            _items = null;
            _is_initialized = false;
            _init();
            if (_datas == null || _datas.Count == 0)
                return;
            StartCoroutine(_refreshAgain());
        }

        IEnumerator _refreshAgain()
        {
            while (!_is_initialized)
            {
                yield return null;
            }
            _setAllModelsToItems();

            int min = Math.Min(_datas.Count, _items.Length);

            for (int i = 0; i < _items.Length; i++)
            {
                _items[i].gameObject.SetActive(true);

                if (min > i)
                {
                    _items[i].UpdateData();
                }
                else
                {
                    _items[i].gameObject.SetActive(false);
                }
            }

            // Unlike _refresh, this path always enables scrolling and returns the view to the top
            // with vertical movement.
            enabled = true;
            _data_nums = _datas.Count;
            scrollV = 0;
            movement = UIScrollView.Movement.Vertical;
            ResetPosition();
            yield return null;
        }

        public void Reset()
        {
            if (_datas != null)
                _datas.Clear();
            scrollV = 0;
        }

        void _init()
        {
            StartCoroutine(_threadInit());
        }

        void _init(int nItemPoolCount)
        {
            _nItemPoolCount = nItemPoolCount;
            _init();
        }

        IEnumerator _threadInit()
        {
            if (!_is_initialized)
            {
                _items = new GridItemBase[_nItemPoolCount];
                _cell_width = grid.cellWidth;
                _cell_height = grid.cellHeight;
                // In the clip region, x and y are the center and z and w are the width and height.
                _clipping = GetComponent<UIPanel>().baseClipRegion;

                if (_looping_top != null)
                    GameObject.Destroy(_looping_top);
                _looping_top = new GameObject("clipping_top");

                if (_looping_bottom != null)
                    GameObject.Destroy(_looping_bottom);
                _looping_bottom = new GameObject("clipping_bottom");

                _looping_bottom.transform.parent = _looping_top.transform.parent = transform.parent;

                _looping_top.transform.localScale = _looping_bottom.transform.localScale = Vector3.one;
                // The markers sit 0.7 of a cell beyond the top and bottom clip edges. For example,
                // view y 0, clip center 0, height 600 and cell 100 give +370 and -370.
                _looping_top.transform.localPosition = new Vector3(0f, transform.localPosition.y + _clipping.y + _clipping.w * 0.5f + _cell_height * 0.7f, 0f);
                _looping_bottom.transform.localPosition = new Vector3(0f, transform.localPosition.y + _clipping.y - _clipping.w * 0.5f - _cell_height * 0.7f, 0f);

                GridItemBase clone = null;

                item_origin.gameObject.SetActive(false);
                for (int i = 0; i < _nItemPoolCount; ++i)
                {
                    // The yield creates one clone per frame, so the pool takes _nItemPoolCount
                    // frames to build, and _is_initialized is set only after the last clone.
                    clone = GameObject.Instantiate(item_origin);
                    clone.init(i);
                    clone.gameObject.layer = item_origin.gameObject.layer;
                    clone.transform.parent = item_origin.transform.parent;
                    clone.transform.localScale = item_origin.transform.localScale;
                    // Items are laid out as a grid. With maxPerLine 1 and cell height 100, item 3
                    // starts at y -300.
                    clone.transform.localPosition = new Vector3((i % grid.maxPerLine) * _cell_width, -(i / grid.maxPerLine) * _cell_height, 0f);
                    clone.gameObject.SetActive(true);
                    clone.name = "item_" + (i + 1);
                    clone.gameObject.SetActive(false);
                    // Clicks come back with the clone's pool index, which _onClickItem maps back
                    // to the item.
                    clone.OnMouseClick = _onClickItem;
                    _items[i] = clone;
                    yield return null;
                }

                _index_item_head = 0;
                _index_data_head = 0;
                _origin_scroll_v = transform.localPosition.y;
                _is_initialized = true;
                yield return null;
            }
        }

        void _onClickItem(int index)
        {
            if (OnClickItem != null)
                OnClickItem(_items[index]);
        }

        IEnumerator _refresh()
        {
            while (!_is_initialized)
            {
                yield return null;
            }
            _setAllModelsToItems();

            int min = Math.Min(_datas.Count, _items.Length);

            for (int i = 0; i < _items.Length; i++)
            {
                _items[i].gameObject.SetActive(true);

                if (min > i)
                    _items[i].UpdateData();
                else
                    _items[i].gameObject.SetActive(false);
            }

            // Scrolling is switched off when the content height is below the bottom marker's
            // absolute y. For example, 5 entries of 100 give 500, which is under 660 with the
            // marker at -660, so the list stays fixed.
            float temp = Math.Abs(_datas.Count * _cell_height);
            float temp2 = Math.Abs(_looping_bottom.transform.localPosition.y);
            if (temp < temp2)
            {
                enabled = false;
            }
            else	
            {
                enabled = true;
            }

            _data_nums = _datas.Count;

            if (_scroll_v != -1)
                _scroll(_scroll_v);
            yield return null;
        }
        
        void _scroll(int nTargetIndex)
        {
            // Consumes the pending request.
            _scroll_v = -1;
            if (0 > nTargetIndex)
                nTargetIndex = 0;
            // The target is row times cell height added to the start position. It is clamped to
            // the last position, then to the start, so the start wins for short lists. With start
            // 0, cell 100, 20 entries, one per line and clip height 600, the last position is 2000
            // - 600 - 64 = 1336. Row 15 gives 1500, clamped to 1336.
            float nMove =  _cell_height*nTargetIndex + _origin_scroll_v;
			float nLastPos = (_datas == null ? 0 : _datas.Count) / grid.maxPerLine * _cell_height - _clipping.w - 64.0f;
			
            if (nMove > nLastPos)
                nMove = nLastPos;
            if (nMove < _origin_scroll_v)
                nMove = _origin_scroll_v;
            MoveRelative(new Vector3(0, nMove - transform.localPosition.y, 0));

        }
        public void buttonScroll(float fMove)
        {
            // Stops the spring first, so a running spring motion does not override the manual
            // offset.
            DisableSpring();
            MoveRelative(new Vector3(0, fMove, 0));
        }

        public void Update()
        {
            if (!_is_initialized || _items == null)
            {
                return;
            }
            
            _pos_y_current = transform.localPosition.y;

            if (float.IsNaN(_limit_top))
            {
                _limit_top = _looping_top.transform.position.y;
                _limit_bottom = _looping_bottom.transform.position.y;
            }

            // An unchanged position also takes this branch, so _upToDown runs only when the view
            // moved down.
            if (_pos_y_current >= _pos_y_prev)
            {
                _downToUP();
            }
            else if (_pos_y_current <= _pos_y_prev)
            {
                _upToDown();
            }

            _pos_y_prev = _pos_y_current;
        }

        private void _downToUP()
        {
            for (int i = 0; i < _nItemPoolCount; ++i)
            {
                _item = _items[i];
                // The bottom item is the slot before the head. The head is the one item whose
                // index minus one equals it, with slot 0 counted as following the last slot.
                _item_target = _items[(_index_item_head + _nItemPoolCount - 1) % _nItemPoolCount];
                Vector3 pos = _item.transform.position;
                if( pos.y > _limit_top)
                {
                    if (_item.index - 1 == _item_target.index || (_item.index == 0 && (_nItemPoolCount - 1) == _item_target.index))
                    {
                        // Stops once the bottom item shows the last entry. With pool 7 and 10
                        // entries, the data head can grow to 3, where the bottom shows entry 9.
                        if (_data_nums - 1 < _index_data_head + 1 + _nItemPoolCount - 1)
                        {
                            return;
                        }
                        // Example with pool 7, data head 0 and item head 0: slot 0 leaves the top,
                        // gets entry 7 and moves one cell below slot 6, and slot 1 becomes the
                        // head.
                        _item.SetData(_datas[++_index_data_head+_nItemPoolCount-1]);
                        _item.UpdateData();
                        // x is set to 0, so recycled rows are placed in a single column.
                        _item.transform.localPosition = new Vector3(0f, _item_target.transform.localPosition.y - _cell_height , 0f);
                        _index_item_head = ++_index_item_head % _nItemPoolCount;
                    }
                }
            }
        }

        private void _upToDown()
        {
            for (int i = 0; i < _nItemPoolCount; ++i)
            {
                _item = _items[i];
                _item_target = _items[(i + 1) % _nItemPoolCount];
                Vector3 pos = _item.transform.position;
                // Only the bottom item, whose next slot is the head, is moved, and only after it
                // passes the lower marker.
                if (pos.y < _limit_bottom && _item_target.index == _index_item_head)
                {
                    if (0 > _index_data_head - 1)
                    {
                        return;
                    }
                    // C# keeps the sign of %, so a head of 0 gives -1 here, and the next check
                    // wraps it to the last slot.
                    _index_item_head = --_index_item_head % _nItemPoolCount;
                    if (0 > _index_item_head)
                        _index_item_head = _nItemPoolCount - 1;
                    _item.SetData(_datas[--_index_data_head]);
                    _item.UpdateData();
                    // The item is placed one cell above the old head and becomes the new top row
                    // with the previous data entry.
                    _item.transform.localPosition = new Vector3(0f, _item_target.transform.localPosition.y + _cell_height, 0f);
                }
            }
        }

        private void _setModelToItems(GridItemBase item, object m)
        {
            item.SetData(m);
        }

        private void _setAllModelsToItems()
        {
            int nSize = Math.Min(_datas.Count , _items.Length );
            for (int i = 0; i < _items.Length; ++i )
            {
                if (nSize < i )
                {
                    _setModelToItems(_items[i], null) ;
                }
                else if(_datas.Count > i )
                {
                    _setModelToItems(_items[i], _datas[i]);
                }
            }
        }
    }
}
