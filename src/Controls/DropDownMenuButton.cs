/*
 * A button that opens a context menu below itself on click and rebuilds the menu items from the
 * strings returned by MenuInitialize each time. Every item copies the button's font settings and
 * forwards its Click to the SelectionChanged handlers, with the clicked MenuItem as sender.
 * EndInit creates a menu if none was set, and OnClick opens or closes it.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace GarvoVio.Controls;

/// <summary>
/// 下拉菜单按钮
/// </summary>
public class DropDownMenuButton : Button
{
    /// <summary>
    /// 菜单初始化事件
    /// </summary>
    /// <returns>菜单定义</returns>
    public delegate StringCollection MenuInitializeEventHandler();

    /// <summary>
    /// 菜单选中事件
    /// </summary>
    public event RoutedEventHandler SelectionChanged = (object d, RoutedEventArgs e) => { };

    /// <summary>
    /// 菜单初始化事件
    /// </summary>
    public event MenuInitializeEventHandler MenuInitialize = () => { return []; };

    /// <summary>
    /// 菜单容器
    /// </summary>
    public static readonly DependencyProperty DropDownContextMenuProperty =
    DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu), typeof(DropDownMenuButton), new UIPropertyMetadata(null));

    /// <summary>
    /// 菜单容器
    /// </summary>
    public ContextMenu DropDownContextMenu
    {
        get => GetValue(DropDownContextMenuProperty) as ContextMenu;
        set => SetValue(DropDownContextMenuProperty, value);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void EndInit()
    {
        base.EndInit();

        // A menu assigned in markup is kept; an empty one is created only when the property is
        // still null.
        DropDownContextMenu ??= new();
    }

    /// <summary>
    /// 设置菜单
    /// </summary>
    /// <param name="menus">菜单定义</param>
    public void SetMenu(StringCollection menus)
    {
        // Clearing first makes each call replace the old items instead of appending to them.
        DropDownContextMenu?.Items.Clear();

        foreach (var menu in menus)
        {
            MenuItem item = new()
            {
                Header = menu,
                FontStyle = FontStyle,
                FontSize = FontSize,
                FontWeight = FontWeight,
                FontFamily = FontFamily
            };
            // This copies the handler list as it is now, so handlers subscribed to
            // SelectionChanged later reach only items built on later clicks.
            item.Click += SelectionChanged;
            DropDownContextMenu?.Items.Add(item);
        }
    }

    /// <summary>
    /// 点击
    /// </summary>
    protected override void OnClick()
    {
        if (DropDownContextMenu == null) return;
        // With several MenuInitialize subscribers, only the last one's returned collection is
        // used.
        SetMenu(MenuInitialize());

        //设置菜单
        DropDownContextMenu.PlacementTarget = this;
        DropDownContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        // Toggling lets a second click close an open menu, although the items are still rebuilt
        // first.
        DropDownContextMenu.IsOpen = !DropDownContextMenu.IsOpen;
    }
}
