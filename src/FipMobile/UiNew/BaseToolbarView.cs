/*
 * Base for toolbars that fill a page's toolbar. Initialize stores the page and triggers a rebuild,
 * which clears the page's items and calls the subclass's RefreshToolbarItems(Page) to add them
 * back through the AddCommand overloads. Each command type maps to one cached ToolbarItem that is
 * reused across rebuilds, so repeated refreshes update that item's command, order and icon instead
 * of creating a new one. A null command adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using FipApp.Commands;
using Xamarin.Forms;
using Ralsanex.Fip.ViewModels.Commands;

namespace FipMobile.UiNew
{
  abstract class BaseToolbarView
  {
    public enum Commands
    {
      SharingCommand,
      SaveCommand,
      ReportCommand,
      ArchiveCommand,
      CancelAnalysisCommand,
      CancelMpoCaptureCommand,
      CancelConnectionCommand,
      AppSettingsCommand,
      AutonomousProbeCommand,
      HelpCommand,
      SupportCommand,
      AboutCommand,
    }
    private Dictionary<Commands, ToolbarItem> _toolBarItems = new Dictionary<Commands, ToolbarItem>();
    private Page _page;

    protected abstract void RefreshToolbarItems(Page page);

    public void Initialize(Page page)
    {
      _page = page;
      RefreshToolbarItems();
    }

    protected void RefreshToolbarItems()
    {
      // Before Initialize there is no page, so a refresh does nothing.
      if (_page == null)
      {
        return;
      }

      // Clearing first keeps items from being added twice, because the subclass re-adds every item
      // it wants.
      _page.ToolbarItems.Clear();
      RefreshToolbarItems(_page);
    }

    protected void AddCommand(Page page, ICommand command, ToolbarItemOrder order, Commands commandType, string icon="", string text = "")
    {
      var item = CreateItem(command, order, commandType, icon);
      if (item == null)
      {
        return;
      }

      // Text is always overwritten, so omitting it gives an empty label.
      item.Text = text;
      page.ToolbarItems.Add(item);
    }

    protected void AddCommand(Page page, OpenModalPageCommand command, ToolbarItemOrder order, Commands commandType)
    {
      var item = CreateItem(command, order, commandType);
      if(item == null)
      {
        return;
      }

      item.Text = command.Text;
      page.ToolbarItems.Add(item);
    }
    protected void AddCommand(Page page, ITextCommand command, ToolbarItemOrder order, Commands commandType)
    {
      var item = CreateItem(command, order, commandType);
      if (item == null)
      {
        return;
      }

      item.Text = command.Text;
      page.ToolbarItems.Add(item);
    }

    protected ToolbarItem CreateItem(ICommand command, ToolbarItemOrder order, Commands commandType, string icon="")
    {
      if (command == null)
      {
        return null;
      }
      ToolbarItem item;
      // The first request for a command type creates the item. Later requests reuse it, so a
      // second SaveCommand refresh rebinds the cached item to the new command.
      if (!_toolBarItems.ContainsKey(commandType))
      {
        item = new ToolbarItem()
        {
          Command = command,
          Order = order,
        };
        _toolBarItems.Add(commandType, item);
      }
      else
      {
        item = _toolBarItems[commandType];
        item.Command = command;
        item.Order = order;
      }

      // An empty icon leaves any icon already set on a cached item in place.
      if (!String.IsNullOrEmpty(icon))
      {
        item.IconImageSource = icon;
      }

      return item;
    }

  }
}
