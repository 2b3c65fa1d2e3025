using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ControllerLib.Business.Model;

namespace ControllerLib.Business.Convert
{
    /// <summary>
    /// A station's batch figures for the display. Values: the station's FormulaModels, its Number,
    /// Each (hoppers per station), then any further values (IsComplete, each hopper's Running),
    /// which are there only to make the display ask again when they change. The lines are those of
    /// the station's own hoppers, TankNo (Number-1)*Each+1 .. Number*Each; a scale that has none of
    /// them (the total-check scale, Number 100) takes the whole batch. Parameter "S": the set
    /// total, "A": the weighed total (both in the scale's unit, the recipe's x1000), "BA": true when
    /// a line is in error.
    /// </summary>
    public class IListSum : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var formulaModels = values.Length > 0 ? values[0] as List<FormulaModel> : null;
            if (formulaModels == null || values.Length < 3 || !(values[1] is int number) || !(values[2] is int each))
                return parameter as string == "BA" ? (object)false : 0d;
            var lines = formulaModels.Where(f => f.TankNo > (number - 1) * each && f.TankNo <= number * each).ToList();
            if (lines.Count == 0) lines = formulaModels;
            switch (parameter as string)
            {
                case "S": return lines.Sum(f => f.SetValue * 1000);
                case "A": return lines.Sum(f => f.ActualValue * 1000);
                case "BA": return lines.Any(f => f.IsError > 0);
                default: return 0d;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Parameter "BatchAlarm": true when any of the bound flags is true (a station alarm or a hopper's overproof).</summary>
    public class MultiBoolConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.OfType<bool>().Any(v => v);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
