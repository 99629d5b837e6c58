using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using FenraNo.Collections;
using FenraNo.Data;
using FenraNo.Helper;
using NUnit.Framework;

namespace FenraNo.Tests
{
    [TestFixture]
    public class CollectionTests
    {
        private class FlaggedListDictionary : SiCListDictionary<string, int>
        {
            public FlaggedListDictionary(EListDictionaryFlags flags)
            {
                Flags = flags;
            }
        }

        private class ListSource : IListSource
        {
            public ObservableCollection<string> Items { get; } = new ObservableCollection<string>();

            public bool ContainsListCollection => true;

            public IList GetList() => Items;
        }

        [Test]
        public void ListDictionaryKeepsInsertionOrder()
        {
            var dictionary = new SiCListDictionary<string, int> { { "b", 2 }, { "a", 1 } };
            dictionary["b"] = 3;
            dictionary["c"] = 4;

            Assert.That(dictionary.Keys, Is.EqualTo(new[] { "b", "a", "c" }));
            Assert.That(dictionary.Values, Is.EqualTo(new[] { 3, 1, 4 }));
            Assert.That(() => dictionary.Add("a", 5), Throws.ArgumentException);
            Assert.That(() => dictionary["x"], Throws.TypeOf<KeyNotFoundException>());
        }

        [Test]
        public void ListDictionaryFlagsBlockTheirChanges()
        {
            var noAdd = new FlaggedListDictionary(SiCListDictionary<string, int>.EListDictionaryFlags.NoAdd);
            Assert.That(() => noAdd["a"] = 1, Throws.TypeOf<NotSupportedException>());
            Assert.That(() => noAdd.Remove("a"), Throws.TypeOf<NotSupportedException>());

            var noSet = new FlaggedListDictionary(SiCListDictionary<string, int>.EListDictionaryFlags.NoSet);
            noSet.Add("a", 1);
            Assert.That(() => noSet["a"] = 2, Throws.TypeOf<NotSupportedException>());
            Assert.That(noSet["a"], Is.EqualTo(1));
        }

        [Test]
        public void CommandQueueRunsNestedCommandsAfterTheCurrentOne()
        {
            var queue = new SiCCommandQueue<string>();
            var log = new List<string>();
            queue.ProcessCommand += (sender, e) =>
            {
                log.Add("start " + e.Data);
                if (e.Data == "A")
                    queue.Enqueue("B");
                log.Add("end " + e.Data);
            };

            queue.Enqueue("A");

            Assert.That(log, Is.EqualTo(new[] { "start A", "end A", "start B", "end B" }));
        }

        [Test]
        public void AbortableWorkerReportsAnExceptionOfItsWorkAsError()
        {
            RunWorkerCompletedEventArgs completed = null;
            var done = new ManualResetEventSlim();
            var worker = new SiCAbortableWorker("worker");
            worker.DoWork += (sender, e) => throw new InvalidOperationException("no data");
            worker.RunWorkerCompleted += (sender, e) => { completed = e; done.Set(); };

            worker.RunWorkerAsync();

            Assert.That(done.Wait(5000), Is.True);
            Assert.That(completed.Error, Is.TypeOf<InvalidOperationException>());
            Assert.That(completed.Cancelled, Is.False);
        }

        [Test]
        public void FlattenedListShowsAllSourcesInOrder()
        {
            var first = new ListSource();
            var second = new ListSource();
            first.Items.Add("a");
            second.Items.Add("b");
            var flat = new SiCObservableListSourcesReadOnlyWrapper<string, ListSource>(new List<ListSource> { first, second });

            Assert.That(flat, Is.EqualTo(new[] { "a", "b" }));
            Assert.That(flat[1], Is.EqualTo("b"));
            Assert.That(() => flat.Add("c"), Throws.TypeOf<NotSupportedException>());
        }

        [Test]
        public void FlattenedListReportsAChildChangeAtItsCombinedIndex()
        {
            var first = new ListSource();
            var second = new ListSource();
            first.Items.Add("a");
            first.Items.Add("b");
            var sources = new ObservableCollection<ListSource> { first, second };
            var flat = new SiCObservableListSourcesReadOnlyWrapper<string, ListSource>(sources);
            var changes = new List<NotifyCollectionChangedEventArgs>();
            flat.CollectionChanged += (sender, e) => changes.Add(e);

            second.Items.Add("c");
            sources.Remove(first);

            Assert.That(changes[0].Action, Is.EqualTo(NotifyCollectionChangedAction.Add));
            Assert.That(changes[0].NewStartingIndex, Is.EqualTo(2));
            Assert.That(changes[1].Action, Is.EqualTo(NotifyCollectionChangedAction.Reset));
            Assert.That(flat, Is.EqualTo(new[] { "c" }));
        }

        [Test]
        public void FlattenedListForwardsAReplaceWithItsNewAndOldItems()
        {
            var first = new ListSource();
            first.Items.Add("a");
            var flat = new SiCObservableListSourcesReadOnlyWrapper<string, ListSource>(new List<ListSource> { first });
            NotifyCollectionChangedEventArgs change = null;
            flat.CollectionChanged += (sender, e) => change = e;

            first.Items[0] = "x";

            Assert.That(change.Action, Is.EqualTo(NotifyCollectionChangedAction.Replace));
            Assert.That(change.NewItems, Is.EqualTo(new[] { "x" }));
            Assert.That(change.OldItems, Is.EqualTo(new[] { "a" }));
        }

        [Test]
        public void GroupingViewGroupsTheItemsPresentAndRegroupsAReplacedItem()
        {
            var fruits = new ObservableCollection<string> { "apple", "avocado", "banana" };
            var view = new SiCGroupingCollectionView<char, string, ObservableCollection<string>>(fruits, s => s[0]);
            Assert.That(view.Groups.Select(g => g.Key), Is.EqualTo(new[] { 'a', 'b' }));

            fruits[0] = "cherry";

            Assert.That(view.GetGroup('a').Items, Is.EqualTo(new[] { "avocado" }));
            Assert.That(view.GetGroup('c').Items, Is.EqualTo(new[] { "cherry" }));
        }
    }
}
