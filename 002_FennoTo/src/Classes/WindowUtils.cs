/*
 * Starts and stops a pulsing fade on any WPF element by animating its Opacity.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace FennoTo.Classes
{
  public class WindowUtils
  {
    #region 点滅開始・終了

    /// <summary>
    /// ウインドウの点滅開始
    /// </summary>
    /// <param name="target">ビューターゲットウインドウ</param>
    static public void StartBlink(UIElement target)
    {
      // Fades from full opacity to 0.2 over one second and then back, repeating forever, so one
      // full cycle lasts two seconds.
      DoubleAnimation da = new DoubleAnimation(1.0, 0.2, new System.TimeSpan(0, 0, 1));
      da.RepeatBehavior = RepeatBehavior.Forever;
      da.AutoReverse = true;

      target.BeginAnimation(UIElement.OpacityProperty, da);
    }
    /// <summary>
    /// ウインドウの点滅終了
    /// </summary>
    /// <param name="target">点滅中ウインドウ</param>
    static public void EndBlink(UIElement target)
    {
      // Passing null removes the animation, so Opacity returns to its base value.
      target.BeginAnimation(UIElement.OpacityProperty, null);
    }

    #endregion

  }
}
