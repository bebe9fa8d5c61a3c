/*
 * Exercises two keyed lists. ListWithDictionary finds and removes values by key while its
 * enumeration keeps insertion order. BindableCollectionWithDictionary must keep its key map in
 * step through removal by key, by item and by index, and raises CollectionChanged for each change.
 */
using System.Collections.Specialized;
using RALROVO.DataModel.Collections;
using Xunit;

namespace RALROVO.Tests.DataModel
{
    /// <summary>
    /// Lists with key access: the alarm sequence grouping's ListWithDictionary and the bound alarm
    /// point collections.
    /// </summary>
    public class CollectionsTests
    {
        [Fact]
        public void ListWithDictionaryFindsItemsByKeyAndIndex()
        {
            ListWithDictionary<string, int> list = new ListWithDictionary<string, int>();
            list.Add("a", 1);
            list.Add("b", 2);
            list.Add("c", 3);
            list.Remove("b");
            int value;
            // Removing "b" closes the gap: enumeration yields the values in insertion order, 1
            // then 3.
            Assert.Equal(new[] { 1, 3 }, list);
            Assert.True(list.TryGetValue("c", out value));
            Assert.Equal(3, value);
            Assert.False(list.TryGetValue("b", out value));
            Assert.Equal(1, list.GetValue("a"));
            list.Clear();
            Assert.False(list.ContainsKey("a"));
        }

        [Fact]
        public void BindableCollectionKeepsKeysInStepWithItems()
        {
            BindableCollectionWithDictionary<int, string> points = new BindableCollectionWithDictionary<int, string>();
            int changes = 0;
            points.CollectionChanged += (sender, e) => changes++;
            points.Add(1, "one");
            points.Add(2, "two");
            points.Add(3, "three");

            // Re-keying as the alarm server configuration does when a point's id changes.
            points.Remove(2);
            points.Add(22, "two");
            // An item added again under a new key goes to the end, not back to its old place.
            Assert.Equal(new[] { "one", "three", "two" }, points);
            Assert.Equal("two", points.GetValue(22));
            Assert.False(points.ContainsKey(2));

            points.Remove("one");
            // After "one" is removed the items are three, two, so index 0 removes "three", and key
            // 3 must go with it.
            points.RemoveAt(0);
            Assert.False(points.ContainsKey(1));
            Assert.False(points.ContainsKey(3));
            Assert.Equal(new[] { 22 }, points.Dictionary.Keys);
            points.Clear();
            Assert.Empty(points.Dictionary);
            // Eight events in all: three adds, the removal by key, the add under 22, the removal
            // by item, RemoveAt and Clear, each counted once.
            Assert.Equal(8, changes);
        }
    }
}
