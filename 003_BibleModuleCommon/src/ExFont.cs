namespace Bible.Module.Common
{
  using System;
  using System.Windows;
  using System.Windows.Media;
  using System.Xml.Serialization;

  /// <summary>
  /// Serializable description of a font (size, colours, family, weight and style).
  /// </summary>
  [Serializable]
  public class ExFont
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ExFont"/> class.
    /// </summary>
    public ExFont()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExFont"/> class.
    /// </summary>
    /// <param name="fontSize">Size of the font.</param>
    /// <param name="fontColour">The font colour.</param>
    /// <param name="backgroundColour">The background colour.</param>
    /// <param name="fontName">Name of the font.</param>
    /// <param name="fontWeight">The font weight.</param>
    /// <param name="fontStyle">The font style.</param>
    public ExFont(double? fontSize, Color? fontColour, Color? backgroundColour, string fontName, FontWeight? fontWeight, FontStyle? fontStyle)
      : this()
    {
      // Each value stays null when not supplied, meaning that part of the font is not set.
      this.FontSize = fontSize;
      this.FontColour = fontColour;
      this.BacgroundColour = backgroundColour;
      this.FontName = fontName;
      this.FontWeightValue = fontWeight;
      this.FontStyle = fontStyle;
    }

    /// <summary>
    /// Serializable font styles
    /// </summary>
    public enum ExFontStyles
    {
      /// <summary>
      /// Values are powers of two, but a style is only ever mapped to a single value.
      /// </summary>
      Normal = 1,
      Italic = 2,
      Oblique = 4
    }

    /// <summary>
    /// Gets or sets the size of the font.
    /// </summary>
    /// <value>The size of the font.</value>
    public double? FontSize { get; set; }

    /// <summary>
    /// Gets or sets the font colour.
    /// </summary>
    /// <value>The font colour.</value>
    public Color? FontColour { get; set; }

    /// <summary>
    /// Gets or sets the name of the font.
    /// </summary>
    /// <value>The name of the font.</value>
    public string FontName { get; set; }

    /// <summary>
    /// Gets or sets the background colour.
    /// </summary>
    /// <value>The background colour.</value>
    public Color? BacgroundColour { get; set; }

    /// <summary>
    /// Gets or sets the font weight as an OpenType weight value.
    /// </summary>
    /// <value>The OpenType font weight.</value>
    public int? OpenFontWeightValue
    {
      // Serialisable form of FontWeightValue, which is excluded from XML; null stays null.
      get
      {
        if (!this.FontWeightValue.HasValue)
        {
          return null;
        }

        return this.FontWeightValue.Value.ToOpenTypeWeight();
      }

      set
      {
        if (!value.HasValue)
        {
          this.FontWeightValue = null;
          return;
        }

        // Any int is turned into a weight by FontWeight.FromOpenTypeWeight.
        this.FontWeightValue = FontWeight.FromOpenTypeWeight(value.Value);
      }
    }

    /// <summary>
    /// Gets or sets the font style in its serializable form.
    /// </summary>
    /// <value>The font style.</value>
    public ExFontStyles? OpenFontStle
    {
      // Serialisable form of FontStyle; a style other than the three known ones reads as null.
      get
      {
        if (!this.FontStyle.HasValue)
        {
          return null;
        }

        if (this.FontStyle.Value == FontStyles.Italic)
        {
          return ExFontStyles.Italic;
        }

        if (this.FontStyle.Value == FontStyles.Normal)
        {
          return ExFontStyles.Normal;
        }

        if (this.FontStyle.Value == FontStyles.Oblique)
        {
          return ExFontStyles.Oblique;
        }

        return null;
      }

      set
      {
        if (!value.HasValue)
        {
          this.FontStyle = null;
          return;
        }

        switch (value.Value)
        {
          case ExFontStyles.Italic:
            this.FontStyle = FontStyles.Italic;
            return;
          case ExFontStyles.Normal:
            this.FontStyle = FontStyles.Normal;
            return;
          case ExFontStyles.Oblique:
            this.FontStyle = FontStyles.Oblique;
            return;
        }

        // A number outside the enum clears the style rather than keeping the old one.
        this.FontStyle = null;
      }
    }

    /// <summary>
    /// Gets or sets the font weight.
    /// </summary>
    /// <value>The font weight.</value>
    [XmlIgnore]
    public FontWeight? FontWeightValue { get; set; }

    /// <summary>
    /// Gets or sets the font style.
    /// </summary>
    /// <value>The font style.</value>
    [XmlIgnore]
    public FontStyle? FontStyle { get; set; }
  }
}
