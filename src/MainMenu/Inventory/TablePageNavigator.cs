/*
 * Connects the page navigator to an ItemTable. Page changes and page numbers go to Table, which
 * counts as enabled only when it is assigned and its Enable flag is set.
 */
using MainMenu.ItemsEnumerable;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class TablePageNavigator : BasePageNavigator
    {
        public ItemTable Table;

        public override void NextPage()
        {
            // Page changes are ignored while the table is missing or disabled.
            if (SourceEnabled)
                    Table.NextPage();            
        }

        public override void PreviousPage()
        {
            if (SourceEnabled)
                    Table.PreviousPage();
        }

        protected override bool SourceEnabled
        {
            get { return Table != null && Table.Enable; }
        }

        protected override int CurrentPage
        {
            // The base class reads this only after SourceEnabled has passed, so Table is assigned
            // here.
            get { return Table.CurrentPage; }
        }

        protected override int PageCount
        {
            get { return Table.PageCount; }
        }
    }
}
