// Stand-in for Microcharts and Microcharts.Forms (chart drawing, a renderer): the charts hold their
// entries and ChartView holds its chart; nothing is drawn.
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace Microcharts
{
    public class ChartEntry
    {
        public ChartEntry(float value) { Value = value; }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();
    }

    public class DonutChart : Chart { }

    public class BarChart : Chart { }
}

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }
}
