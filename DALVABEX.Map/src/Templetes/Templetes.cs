/*
 * Defines code-built WPF controls that share one look: a thin indeterminate progress bar, and a
 * Border-based TextButton holding a centred white TextBlock, which MenuItem and ImageButton then
 * size and colour. Being Borders, they raise no Click event, so users of them handle the ordinary
 * mouse events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DALVABEX.Map.Templetes
{
    /// <summary>
    /// 忙碌提示（登录中显示）
    /// </summary>
    public class Win8ProgressBar : ProgressBar
    {
        public Win8ProgressBar()
        {
            IsIndeterminate = true;
            Height = 4;
            Foreground = new SolidColorBrush(Color.FromRgb(45, 125, 210));
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
        }
    }

    /// <summary>
    /// 带文字的按钮：菜单项与地图按钮的共同外观
    /// </summary>
    public class TextButton : Border
    {
        /// <summary>
        /// Protected so subclasses can set the font size; it is created as a field, so Text works
        /// as soon as the object exists.
        /// </summary>
        protected readonly TextBlock Label = new TextBlock { Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public TextButton()
        {
            Child = Label;
            Cursor = Cursors.Hand;
            // A transparent brush rather than none lets the whole area, not only the text, receive
            // mouse hits.
            Background = Brushes.Transparent;
        }

        public string Text
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }
    }

    /// <summary>
    /// 菜单项，选中时高亮
    /// </summary>
    public class MenuItem : TextButton
    {
        /// <summary>
        /// The change callback paints the background blue when Selected is true and transparent
        /// when false; the default false leaves a new item unhighlighted.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(MenuItem),
            new PropertyMetadata(false, (d, e) => ((MenuItem)d).Background = (bool)e.NewValue ? new SolidColorBrush(Color.FromRgb(45, 125, 210)) : Brushes.Transparent));

        public MenuItem()
        {
            Width = 80;
            Height = 32;
            Margin = new Thickness(4, 0, 4, 0);
            Label.FontSize = 15;
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }
    }

    /// <summary>
    /// 地图按钮
    /// </summary>
    public class ImageButton : TextButton
    {
        public ImageButton()
        {
            Width = 30;
            Height = 30;
            CornerRadius = new CornerRadius(3);
            // Alpha 200 of 255 leaves the dark fill slightly see-through over the map.
            Background = new SolidColorBrush(Color.FromArgb(200, 30, 42, 56));
            Label.FontSize = 16;
        }
    }
}
