/*
 * Keeps a WinForms ImageList sized for the current display scale, and adds a helper that gives a
 * SplitContainer the system resize cursor. DpiImageList stores a scale percent and a collection of
 * source image lists, each keyed by the scale percent it was drawn for. The SetScale and
 * SetRelativeScale methods change the stored percent and then call Refresh, which fills the
 * current list. With one source, Refresh stretches that source's images by the ratio of the
 * current percent to the source key. With several sources, it copies the closest source whose key
 * is not larger than the target. Each source list is also added to the component's container, so
 * it is disposed together with the component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Расширения для установки курсора размера.
    /// </summary>
    public static class DpiFormExtensions
    {
        /// <summary>
        /// Устанавливает системный курсор размера.
        /// </summary>
        /// <param name="splitContainer">Контейнер панелей.</param>
        public static void UseSystemSizeCursor(this SplitContainer splitContainer)
        {
            // A fixed splitter gets the default arrow because it cannot be dragged; otherwise the
            // cursor follows the direction in which the splitter bar moves.
            if (splitContainer.IsSplitterFixed) 
                splitContainer.Cursor = Cursors.Default;
            else
            switch (splitContainer.Orientation) 
            { 
                // Horizontal orientation stacks the panels top and bottom, so the bar is dragged
                // up and down and gets the north-south cursor.
                case Orientation.Horizontal:
                    splitContainer.Cursor = Cursors.SizeNS;
                    break;
                case Orientation.Vertical:
                    splitContainer.Cursor = Cursors.SizeWE;
                    break;
            }
            // Control cursors are ambient in WinForms, so without these two lines both panels
            // would inherit the resize cursor from the container and show it over their whole
            // area.
            splitContainer.Panel1.Cursor = Cursors.Default;
            splitContainer.Panel2.Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Содержит умолчательные значения масштабов списка изображений.
    /// </summary>
    public enum DpiImageListDefaultScales
    {
        /// <summary>
        /// Масштаб 100% для стандартного DPI 96.
        /// </summary>
        Base100For96 = 100,
        /// <summary>
        /// Масштаб 125% для DPI 120.
        /// </summary>
        Scale125For120 = 125,
        /// <summary>
        /// Масштаб 150% для DPI 144.
        /// </summary>
        Scale150For144 = 150,
        /// <summary>
        /// Масштаб 200% для DPI 192.
        /// </summary>
        Scale200For192 = 200,
    }

    /// <summary>
    /// Список изображений adaptive to different DPI.
    /// </summary>
    public class DpiImageList : Component
    {
        /// <summary>
        /// Container that owns every source image list and any image list Refresh creates itself;
        /// Dispose releases all of them through it.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Scale in percent per side, starting at 100; the CurrentScalePercent setter keeps each
        /// side at 1 or more.
        /// </summary>
        private System.Drawing.Size _scale = new System.Drawing.Size(100, 100);

        #region Constructors.

        /// <summary>
        /// Инициализирует новый экземпляр.
        /// </summary>
        public DpiImageList()
        {
            // Must run before any source is added, because adding a source registers it in
            // components.
            InitializeComponent();
            Sources = new DpiImageListSourceCollection(this);
            // Matches the DefaultValue(true) attribute, so the designer does not serialize the
            // property while it is unchanged.
            UniformScale = true;
        }

        /// <summary>
        /// Инициализирует новый экземпляр.
        /// </summary>
        /// <param name="container">Контейнер.</param>
        public DpiImageList(IContainer container)
            : this()
        {
            // Registering with the designer container lets that container dispose this component,
            // and with it the image lists it owns.
            container.Add(this);
        }

        #endregion

        /// <summary>
        /// Получает текущий список изображений.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.ImageList CurrentImageList { get; private set; }

        /// <summary>
        /// Получает текущие процентные масштабы списка изображений.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Size CurrentScalePercent
        {
            get
            {
                return _scale;
            }
            private set
            {
                // Uniform mode keeps only the larger side, so (125, 150) becomes (150, 150); both
                // branches clamp each side to at least 1. UniformScale is read only when a value
                // is written, so switching it later leaves the stored scale as it is until the
                // next set.
                if (UniformScale)
                {
                    int maxScale = Math.Max(value.Width, value.Height);
                    maxScale = Math.Max(maxScale, 1);
                    _scale = new System.Drawing.Size(maxScale, maxScale);
                }
                else
                {
                    _scale = new System.Drawing.Size(Math.Max(value.Width, 1), Math.Max(value.Height, 1));
                }
            }
        }

        /// <summary>
        /// Получает режим: масштабирование из источника единственного масштаба.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ScaleMode
        {
            get
            { 
                // True for zero or one source; with one source, Refresh stretches that source
                // instead of choosing among several.
                return Sources.Count <= 1;
            }
        }

        /// <summary>
        /// Получает коллекцию источников списка изображений.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DpiImageList.DpiImageListSourceCollection Sources { get; private set; }

        /// <summary>
        /// Получает или задает признак: масштаб единообразный для отдельных сторон.
        /// </summary>
        [DefaultValue(true)]
        public bool UniformScale { get; set; }

        /// <summary>
        /// Присоединяет список для отображения.
        /// </summary>
        /// <param name="imageList">Список изображений.</param>
        /// <param name="refresh">Обновить список изображений после присоединения.</param>
        public void Bind(System.Windows.Forms.ImageList imageList, bool refresh = true)
        {
            if (imageList == null)
                throw new ArgumentNullException("imageList");
            // A bound list is not added to components, so the caller keeps ownership; Refresh then
            // writes into it instead of creating a new list.
            this.CurrentImageList = imageList;
            if (refresh)
                Refresh();
        }

        /// <summary>
        /// Задает масштабы размера для изображений точно до установки значений.
        /// </summary>
        /// <param name="percent">Процент масштаба.</param>
        /// <param name="refresh">Обновить список изображений после установки.</param>
        public void SetScale(int percent, bool refresh = true)
        {
            if (percent <= 0)
                throw new ArgumentOutOfRangeException("percent");
            var previous = CurrentScalePercent;
            // The comparison uses the normalised value, so a request that maps to the stored scale
            // returns early and skips Refresh even when refresh is true; after changing Sources,
            // call Refresh directly.
            CurrentScalePercent = new System.Drawing.Size(percent, percent);
            if (CurrentScalePercent == previous)
                return;
            if (refresh)
                Refresh();
        }

        /// <summary>
        /// Задает масштабы размера для изображений точно до установки значений.
        /// </summary>
        /// <param name="percent">Процент масштаба.</param>
        /// <param name="refresh">Обновить список изображений после установки.</param>
        public void SetScale(DpiImageListDefaultScales percent, bool refresh = true)
        {
            SetScale((int)percent, refresh);
        }

        /// <summary>
        /// Задает масштабы размера для изображений точно до установки значений.
        /// </summary>
        /// <param name="factor">Множитель размера.</param>
        /// <param name="refresh">Обновить список изображений после установки.</param>
        public void SetScale(System.Drawing.SizeF factor, bool refresh = true)
        {
            if (factor.Width <= 0 || factor.Height <= 0)
                throw new ArgumentOutOfRangeException("factor");
            var previous = CurrentScalePercent;
            // The factor is turned into a percent and truncated, e.g. 1.25 gives 125 and 1.333
            // gives 133.
            CurrentScalePercent = new System.Drawing.Size((int)(factor.Width * 100), (int)(factor.Height * 100));
            if (CurrentScalePercent == previous)
                return;
            if (refresh)
                Refresh();
        }

        /// <summary>
        /// Задает масштабы размера для изображений относительно предыдущих значений.
        /// </summary>
        /// <param name="percent">Процент масштаба.</param>
        /// <param name="refresh">Обновить список изображений после установки.</param>
        public void SetRelativeScale(int percent, bool refresh = true)
        {
            if (percent <= 0)
                throw new ArgumentOutOfRangeException("percent");
            var previous = CurrentScalePercent;
            // Multiplies the current scale, e.g. 150 with percent 50 gives 150 * 0.5 = 75;
            // truncation and the floor of 1 in the setter mean repeated shrinking stops at 1 and
            // cannot be undone exactly by growing again.
            CurrentScalePercent = new System.Drawing.Size(
                (int)(CurrentScalePercent.Width * (percent / 100f)),
                (int)(CurrentScalePercent.Height * (percent / 100f))
                );
            if (CurrentScalePercent == previous)
                return;
            if (refresh)
                Refresh();
        }

        /// <summary>
        /// Задает масштабы размера для изображений относительно предыдущих значений.
        /// </summary>
        /// <param name="percent">Процент масштаба.</param>
        /// <param name="refresh">Обновить список изображений после установки.</param>
        public void SetRelativeScale(DpiImageListDefaultScales percent, bool refresh = true)
        {
            SetRelativeScale((int)percent, refresh);
        }

        /// <summary>
        /// Задает масштабы размера для изображений относительно предыдущих значений.
        /// </summary>
        /// <param name="factor">Множитель размера.</param>
        /// <param name="refresh">Обновить список изображений после установки.</param>
        public void SetRelativeScale(System.Drawing.SizeF factor, bool refresh = true)
        {
            if (factor.Width <= 0 || factor.Height <= 0)
                throw new ArgumentOutOfRangeException("factor");
            var previous = CurrentScalePercent;
            // The factor multiplies each side directly, e.g. a width of 120 with factor 1.5 gives
            // 180.
            CurrentScalePercent = new System.Drawing.Size(
                (int)(CurrentScalePercent.Width * factor.Width),
                (int)(CurrentScalePercent.Height * factor.Height)
                );
            if (CurrentScalePercent == previous)
                return;
            if (refresh)
                Refresh();
        }

        /// <summary>
        /// Обновляет список источников согласно текущему масштабу.
        /// </summary>
        public void Refresh()
        {
            switch (Sources.Count)
            {
                case 0:
                    // With no sources, the current list is only emptied if one exists, and its
                    // ImageSize is left unchanged.
                    if (CurrentImageList != null)
                        CurrentImageList.Images.Clear();
                    break;

                case 1:
                    // The single source's key is the percent its images were drawn for; the new
                    // size is the source size times the current percent divided by the key, so 16
                    // x 16 drawn at 100 and shown at 150 becomes 24 x 24, with integer division
                    // truncating.
                    var single = Sources.First();
                    if (CurrentImageList == null)
                        CurrentImageList = new System.Windows.Forms.ImageList(components);
                    CurrentImageList.ImageSize = new System.Drawing.Size(
                        (single.Value.ImageSize.Width * CurrentScalePercent.Width) / single.Key,
                        (single.Value.ImageSize.Height *CurrentScalePercent.Height) / single.Key
                        );
                    // ImageSize is set before the copy, so the images are stretched to the new
                    // size as they are added.
                    Copy(single.Value, CurrentImageList);
                    break;

                default:
                    // Only one key can be matched, so the larger side is used here even when
                    // UniformScale is false.
                    int scale = Math.Max(this.CurrentScalePercent.Width, this.CurrentScalePercent.Height);
                    if (CurrentImageList == null)
                        CurrentImageList = new System.Windows.Forms.ImageList(components);

                    System.Windows.Forms.ImageList source;
                    // An exact match on the key is used as it is.
                    if (!Sources.TryGetValue(scale, out source))
                    {
                        // Sources enumerate from the largest key down, so the first key below the
                        // target is the largest smaller source; keys 200, 150 and 100 with a
                        // target of 175 pick 150.
                        foreach (var kv in Sources)
                        {
                            if (scale > kv.Key)
                            {
                                source = kv.Value;
                                break;
                            }
                        }
                        // When the target is below every key, Refresh falls back to the 100 source
                        // if there is one, else to the smallest source, which is last in
                        // descending order; keys 200 and 150 with a target of 90 pick 150.
                        if (source == null &&
                            !Sources.TryGetValue(DpiImageListDefaultScales.Base100For96, out source))
                        {
                            source = Sources.Last().Value;
                        }
                    }

                    // The chosen source's images are copied at their own pixel size, not
                    // stretched.
                    CopyWithSize(source, CurrentImageList);
                    break;
            }
        }


        #region Implementation.

        private static void Copy(System.Windows.Forms.ImageList from, System.Windows.Forms.ImageList to)
        {
            // Cleared first so the target holds only the source's images, in the same order, which
            // the key-name step below relies on.
            to.Images.Clear();
            to.ColorDepth = from.ColorDepth;
            to.TransparentColor = from.TransparentColor;
            foreach (System.Drawing.Image image in from.Images)
            {
                to.Images.Add(image);
            }
            // Names are copied after the images by finding each key's index in the source and
            // naming the same index in the target, which works because the images were added in
            // the same order; a key that is not found gives -1 and is skipped.
            foreach (var key in from.Images.Keys)
            {
                var index = from.Images.IndexOfKey(key);
                if (index >= 0)
                    to.Images.SetKeyName(index, key);
            }
        }

        private static void CopyWithSize(System.Windows.Forms.ImageList from, System.Windows.Forms.ImageList to)
        {
            // The size is taken first, so the images added by Copy keep the source's pixel size.
            to.ImageSize = from.ImageSize;
            Copy(from, to);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing components releases every source and any list Refresh created; a list
            // passed to Bind is not in it.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion


        #region DpiImageListSourceCollection.

        /// <summary>
        /// Dictionary of source image lists keyed by the scale percent they were drawn for, sorted
        /// from largest to smallest key. Each insert also adds the list to the owner's components,
        /// and each removal takes it back out. Changes here do not refresh the owner, so call
        /// Refresh afterwards.
        /// </summary>
        public sealed class DpiImageListSourceCollection 
            : IDictionary<int, System.Windows.Forms.ImageList>
        {
            #region Constructors.

            internal DpiImageListSourceCollection(DpiImageList owner)
            {
                _owner = owner;
            }

            #endregion

            #region Properties.

            public System.Windows.Forms.ImageList this[int scalePercent]
            {
                get
                {
                    return _collection[scalePercent];
                }
                set
                {
                    // Keys must be positive because Refresh divides by the key of a single source.
                    if (scalePercent <= 0)
                        throw new ArgumentOutOfRangeException("scalePercent");
                    System.Windows.Forms.ImageList previous;
                    // The replaced list is taken out of the container without being disposed, so
                    // it is no longer released with the owner.
                    if (_collection.TryGetValue(scalePercent, out previous))
                        _owner.components.Remove(previous);
                    _collection[scalePercent] = value;
                    _owner.components.Add(value);
                }
            }

            public System.Windows.Forms.ImageList this[DpiImageListDefaultScales scalePercent]
            {
                get
                {
                    return this[(int)scalePercent];
                }
                set
                {
                    this[(int)scalePercent] = value;
                }
            }

            public int Count
            {
                get
                {
                    return _collection.Count;
                }
            }

            bool ICollection<KeyValuePair<int, System.Windows.Forms.ImageList>>.IsReadOnly
            {
                get
                {
                    return false;
                }
            }

            public ICollection<int> Keys
            {
                get
                {
                    return _collection.Keys;
                }
            }

            public ICollection<System.Windows.Forms.ImageList> Values
            {
                get
                {
                    return _collection.Values;
                }
            }

            #endregion

            #region Methods.

            /// <summary>
            /// Routed through Add so the explicit interface path gets the same validation and
            /// container registration.
            /// </summary>
            void ICollection<KeyValuePair<int, System.Windows.Forms.ImageList>>.Add(KeyValuePair<int, System.Windows.Forms.ImageList> item)
            {
                Add(item.Key, item.Value);
            }

            public void Add(int scalePercent, System.Windows.Forms.ImageList imageList)
            {
                if (scalePercent <= 0)
                    throw new ArgumentOutOfRangeException("scalePercent");
                // The dictionary insert comes first, so a duplicate key throws here before the
                // list is registered in the container.
                _collection.Add(scalePercent, imageList);
                _owner.components.Add(imageList);
            }

            public void Add(DpiImageListDefaultScales scalePercent, System.Windows.Forms.ImageList imageList)
            {
                Add((int)scalePercent, imageList);
            }

            public void AddAsCopy(int scalePercent, System.Windows.Forms.ImageList imageList)
            {
                if (imageList == null)
                    throw new ArgumentNullException("imageList");
                // The copy has no container of its own and becomes owned through Add, while the
                // caller keeps the original list.
                System.Windows.Forms.ImageList copy = new System.Windows.Forms.ImageList();
                // Brings over size, color depth, transparent color, images and key names.
                DpiImageList.CopyWithSize(imageList, copy);
                Add(scalePercent, copy);
            }

            public void AddAsCopy(DpiImageListDefaultScales scalePercent, System.Windows.Forms.ImageList imageList)
            {
                AddAsCopy((int)scalePercent, imageList);
            }

            public void Clear()
            {
                // Each list leaves the container before the dictionary is cleared; none of them is
                // disposed.
                foreach (var value in _collection.Values)
                {
                    _owner.components.Remove(value);
                }
                _collection.Clear();
            }

            bool ICollection<KeyValuePair<int, System.Windows.Forms.ImageList>>.Contains(KeyValuePair<int, System.Windows.Forms.ImageList> item)
            {
                // Matches only when both the key and that exact list are present.
                return ((ICollection<KeyValuePair<int, System.Windows.Forms.ImageList>>)_collection).Contains(item);
            }

            public bool ContainsKey(int scalePercent)
            {
                return _collection.ContainsKey(scalePercent);
            }

            public bool ContainsKey(DpiImageListDefaultScales scalePercent)
            {
                return ContainsKey((int)scalePercent);
            }

            public void CopyTo(KeyValuePair<int, System.Windows.Forms.ImageList>[] array, int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }

            public IEnumerator<KeyValuePair<int, System.Windows.Forms.ImageList>> GetEnumerator()
            {
                return _collection.GetEnumerator();
            }

            bool ICollection<KeyValuePair<int, System.Windows.Forms.ImageList>>.Remove(KeyValuePair<int, System.Windows.Forms.ImageList> item)
            {
                // The list leaves the container only when the exact pair was found and removed.
                if (((ICollection<KeyValuePair<int, System.Windows.Forms.ImageList>>)_collection).Remove(item))
                {
                    _owner.components.Remove(item.Value);
                    return true;
                }
                return false;
            }

            public bool Remove(int scalePercent)
            {
                System.Windows.Forms.ImageList removed;
                if (_collection.TryGetValue(scalePercent, out removed))
                {
                    _owner.components.Remove(removed);
                    return _collection.Remove(scalePercent);
                }
                return false;
            }

            public bool Remove(DpiImageListDefaultScales scalePercent)
            {
                return Remove((int)scalePercent);
            }

            public bool TryGetValue(int scalePercent, out System.Windows.Forms.ImageList imageList)
            {
                return _collection.TryGetValue(scalePercent, out imageList);
            }

            public bool TryGetValue(DpiImageListDefaultScales scalePercent, out System.Windows.Forms.ImageList imageList)
            {
                return TryGetValue((int)scalePercent, out imageList);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _collection.GetEnumerator();
            }

            #endregion

            #region Data.
            
            /// <summary>
            /// Reverses the natural order so the sorted dictionary enumerates from the largest key
            /// down, which the search in Refresh and its use of Last depend on.
            /// </summary>
            private sealed class DescendingComparer<T> : IComparer<T> where T : IComparable<T>
            {
                public int Compare(T x, T y)
                {
                    return y.CompareTo(x);
                }
            }

            private System.Collections.Generic.SortedDictionary<int, System.Windows.Forms.ImageList> 
                _collection = new System.Collections.Generic.SortedDictionary<int, System.Windows.Forms.ImageList>(
                    new DescendingComparer<int>()
                    );

            /// <summary>
            /// Back-reference used to register and unregister source lists in the owner's
            /// components.
            /// </summary>
            private DpiImageList _owner;

            #endregion
        }
        #endregion
    }
}
