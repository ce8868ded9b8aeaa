// Stand-in for MaterialDesignThemes.Wpf.PopupBox, which NuGet here does not serve: a button that
// shows its content in a Popup below it, with StaysOpen and an Opened event.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf;

[ContentProperty(nameof(PopupContent))]
public class PopupBox : Button
{
    private readonly Popup popup = new() { Placement = PlacementMode.Bottom };

    public PopupBox()
    {
        Content = "...";
        popup.PlacementTarget = this;
        // A click on a button inside the popup closes it, as the chosen command opens its own window.
        popup.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => popup.IsOpen = false));
    }

    public UIElement? PopupContent
    {
        get => popup.Child;
        set => popup.Child = value;
    }

    public bool StaysOpen
    {
        get => popup.StaysOpen;
        set => popup.StaysOpen = value;
    }

    public event RoutedEventHandler? Opened;

    protected override void OnClick()
    {
        popup.IsOpen = true;
        Opened?.Invoke(this, new RoutedEventArgs());
    }
}
