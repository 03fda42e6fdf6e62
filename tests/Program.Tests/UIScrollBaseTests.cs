using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class NamedItemData : ItemDataBase
    {
        public string name;
        public NamedItemData(string name) { this.name = name; }
    }

    public class NamedRow : UIScrollItemBase
    {
        public Text label;

        public override void SetData(ItemDataBase data, int index)
        {
            // Base first, so the row's index is set before the label.
            base.SetData(data, index);
            label.text = ((NamedItemData)data).name;
        }
    }

    public class UIScrollBaseTests
    {
        static List<ItemDataBase> Data(params string[] names) => names.Select(n => (ItemDataBase)new NamedItemData(n)).ToList();

        /// <summary>A list "List" with its rows under "List/Content", made from the inactive template "Row".</summary>
        static UIScrollBase BuildList()
        {
            var list = Scenes.Build.Object<UIScrollBase>("List");
            var content = Scenes.Build.Object("Content", list.transform);
            // Created inactive, so the template itself never shows as a row; the rows are made
            // under Content.
            var template = Scenes.Build.Object<NamedRow>("Row", list.transform, false);
            UiScene.Set(list, "content", content.transform);
            UiScene.Set(list, "itemPrefab", template);
            return list;
        }

        [Fact]
        public void InitializeMakesOneRowPerEntryAndReusesItsRows()
        {
            Player.FreshData();
            var created = new List<string>();
            List<UIScrollItemBase> first = null, shorter = null, longer = null;
            var hiddenAfterShorter = false;
            var rowsUnderContent = 0;

            UiScene.Run(() =>
            {
                var list = BuildList();
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                {
                    list.OnCreateOneItem = item => created.Add(item.MyIndex + ":" + ((NamedRow)item).label.text);
                    list.Initialize(Data("a", "b", "c"));
                    first = list.ListItems.ToList();
                    list.Initialize(Data("d", "e"));
                    shorter = list.ListItems.ToList();
                    hiddenAfterShorter = !first[2].gameObject.activeSelf;
                    list.Initialize(Data("f", "g", "h", "i"));
                    longer = list.ListItems.ToList();
                    rowsUnderContent = list.transform.Find("Content").childCount;
                };
            });

            // OnCreateOneItem fires for every entry of every Initialize, reused rows included, and
            // indices restart at 0: 3 + 2 + 4 = 9 calls.
            Assert.Equal(new[] { "0:a", "1:b", "2:c", "0:d", "1:e", "0:f", "1:g", "2:h", "3:i" }, created);
            // A shorter list reuses the leading rows and hides the rest rather than destroying
            // them.
            Assert.Equal(first.Take(2), shorter);
            Assert.True(hiddenAfterShorter);
            Assert.Equal(first, longer.Take(3));
            // Four rows under Content: the hidden third row came back, plus one new row.
            Assert.Equal(4, rowsUnderContent);
            Assert.Equal(new[] { 0, 1, 2, 3 }, longer.Select(r => r.MyIndex));
        }

        [Fact]
        public void AClickOnARowReportsItsIndexAndTheRow()
        {
            Player.FreshData();
            var indices = new List<int>();
            var rows = new List<string>();

            var output = UiScene.Run(() =>
            {
                var list = BuildList();
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                {
                    list.OnClickOneItem = indices.Add;
                    list.OnClickOneScrollItem = item => rows.Add(((NamedRow)item).label.text);
                    list.Initialize(Data("first", "second", "third"));
                };
            }, "wait 0.1", "click List/Content/Row[2]/btnClick", "click List/Content/Row[0]/btnClick", "show List");

            Assert.Equal(new[] { 2, 0 }, indices);
            Assert.Equal(new[] { "third", "first" }, rows);
            Assert.Contains("\"second\"", output);
        }
    }
}
