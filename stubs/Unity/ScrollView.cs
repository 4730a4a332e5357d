// Stand-in for the AillieoUtils scroll view (a ScrollRect that builds one item a row from its item
// view and lays them out in a list) and for the part of DG.Tweening that its ScrollToDotween uses.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate float DOGetter();
    public delegate void DOSetter(float value);

    /// <summary>Moves a value to its end over the duration, one step a frame.</summary>
    public class Tweener : AsyncOperation
    {
        readonly DOSetter setter;
        readonly float from, to, duration;
        float elapsed;
        internal Tweener(DOGetter getter, DOSetter setter, float to, float duration)
        {
            this.setter = setter; from = getter(); this.to = to; this.duration = duration;
        }
        protected internal override bool Advance()
        {
            elapsed += Time.deltaTime;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            setter(from + (to - from) * (1 - (1 - t) * (1 - t)));
            return isDone = t >= 1;
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter getter, DOSetter setter, float endValue, float duration) => new Tweener(getter, setter, endValue, duration);
    }
}

namespace AillieoUtils
{
    public abstract class ScrollItemWithRect : MonoBehaviour
    {
        public abstract void OnDrag();
        public abstract void OnHide();
        public abstract void OnShow();
        public abstract void SetContent(int index, Dictionary<string, object> data);
    }

    /// <summary>Items are copies of itemTemplate named after it and their index. The content's
    /// anchoredPosition is the scroll offset: y from the top of a list, -x from the left of a row.</summary>
    public class ScrollView : ScrollRect
    {
        public Vector2 defaultItemSize = new Vector2(100, 100);
        public GameObject itemTemplate;
        public bool horizontalList;
        Action<int, RectTransform> updateFunc;
        Func<int> itemCountFunc;
        Action onScroll;
        readonly List<RectTransform> items = new List<RectTransform>();

        public void SetUpdateFunc(Action<int, RectTransform> func) => updateFunc = func;
        public void SetItemCountFunc(Func<int> func) => itemCountFunc = func;
        public void UpdataView(Action callback) => onScroll = callback;

        public void UpdateData(bool immediately = true)
        {
            int count = itemCountFunc?.Invoke() ?? 0;
            items.RemoveAll(i => i == null);
            while (items.Count > count) { Destroy(items[items.Count - 1].gameObject); items.RemoveAt(items.Count - 1); }
            while (items.Count < count)
            {
                var item = Instantiate(itemTemplate, content).transform;
                item.name = itemTemplate.name + items.Count;
                items.Add(item);
            }
            var view = transform.sizeDelta;
            var step = defaultItemSize;
            content.sizeDelta = horizontalList ? new Vector2(count * step.x, view.y) : new Vector2(view.x, count * step.y);
            for (int i = 0; i < count; i++)
            {
                items[i].sizeDelta = step;
                items[i].anchoredPosition = horizontalList
                    ? new Vector2(-view.x / 2 + (i + 0.5f) * step.x, 0)
                    : new Vector2(0, view.y / 2 - (i + 0.5f) * step.y);
                updateFunc?.Invoke(i, items[i]);
            }
            content.anchoredPosition = Limit(content.anchoredPosition);
        }

        Vector2 Offset(int index) => Limit(horizontalList ? new Vector2(-index * defaultItemSize.x, 0) : new Vector2(0, index * defaultItemSize.y));

        public void ScrollTo(int index) { content.anchoredPosition = Offset(index); OnScrolled(); }

        public void ScrollToDotween(int index)
        {
            var to = Offset(index);
            if (horizontalList) DOTween.To(() => content.anchoredPosition.x, v => { content.anchoredPosition = new Vector2(v, 0); OnScrolled(); }, to.x, 0.5f);
            else DOTween.To(() => content.anchoredPosition.y, v => { content.anchoredPosition = new Vector2(0, v); OnScrolled(); }, to.y, 0.5f);
        }

        protected override Vector2 Limit(Vector2 p)
        {
            var view = transform.sizeDelta;
            int count = items.Count;
            if (horizontalList) return new Vector2(Mathf.Clamp(p.x, -Math.Max(0, count * defaultItemSize.x - view.x), 0), 0);
            return new Vector2(0, Mathf.Clamp(p.y, 0, Math.Max(0, count * defaultItemSize.y - view.y)));
        }

        protected override void OnScrolled() => onScroll?.Invoke();
    }
}
