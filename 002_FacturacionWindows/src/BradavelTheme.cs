/*
 * Shared WinForms styling helpers built on a fixed set of brand greens: two make a button flat,
 * borderless and green with hover and press shades, one colors a banner panel and label, and one
 * tints a control while focused. Each helper attaches event handlers, so calling one twice on the
 * same control adds the handlers twice.
 */
using System.Drawing;
using System.Windows.Forms;

public static class BradavelTheme
{
    // Brand greens
    public static readonly Color LegalStrong = ColorTranslator.FromHtml("#124319"); // dark emphasis
    public static readonly Color Legal = ColorTranslator.FromHtml("#75AF6D");       // primary pastel
    public static readonly Color LegalLight = ColorTranslator.FromHtml("#8CC27A"); // hover/tint
    public static readonly Color LegalTint = ColorTranslator.FromHtml("#E9F5EA");   // backgrounds
    public static readonly Color LegalMedium = Color.FromArgb(68, 121, 67);

    /// <summary>
    /// Dark fill with the primary green on hover; the handler below restores these exact colors on
    /// re-enable, since disabling overwrites BackColor and ForeColor.
    /// </summary>
    public static void StylePrimaryLegal(Button b)
    {
        b.UseVisualStyleBackColor = false;
        b.FlatStyle = FlatStyle.Flat;
        b.FlatAppearance.BorderSize = 0;

        b.BackColor = LegalStrong;
        b.ForeColor = Color.White;
        b.FlatAppearance.MouseOverBackColor = Legal;
        b.FlatAppearance.MouseDownBackColor = LegalStrong;

        // Prevent button from becoming unreadable on disable
        b.EnabledChanged += (s, e) =>
        {
            if (b.Enabled)
            {
                b.BackColor = LegalStrong;
                b.ForeColor = Color.White;
            }
            else
            {
                b.BackColor = Color.LightGray;
                b.ForeColor = Color.DimGray;
            }
        };
    }

    /// <summary>
    /// Same scheme as the primary style, one shade lighter throughout.
    /// </summary>
    public static void StyleSecondaryLegal(Button b)
    {
        b.UseVisualStyleBackColor = false;
        b.FlatStyle = FlatStyle.Flat;
        b.FlatAppearance.BorderSize = 0;

        b.BackColor = Legal;
        b.ForeColor = Color.White;
        b.FlatAppearance.MouseOverBackColor = LegalLight;
        b.FlatAppearance.MouseDownBackColor = Legal;

        b.EnabledChanged += (s, e) =>
        {
            if (b.Enabled)
            {
                b.BackColor = Legal;
                b.ForeColor = Color.White;
            }
            else
            {
                b.BackColor = Color.LightGray;
                b.ForeColor = Color.DimGray;
            }
        };
    }

    public static void StyleLegalBanner(Panel p, Label lbl)
    {
        p.BackColor = LegalLight;
        lbl.ForeColor = LegalStrong;
    }

    public static void WireLegalFocusTint(Control c)
    {
        // Losing focus sets White rather than the earlier color, so a control that started
        // non-white ends white after its first focus loss.
        c.GotFocus += (s, e) => c.BackColor = LegalTint;
        c.LostFocus += (s, e) => c.BackColor = Color.White;
    }
}
