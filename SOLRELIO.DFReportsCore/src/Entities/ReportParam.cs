/*
 * Models typed report parameters that share an index, name, label, description, initial value and
 * current value, exposed untyped through IReportParam. Each subclass constructor parses a text
 * initial value, sets Value from it and turns any failure into a FormatException naming the
 * parameter; ToString builds the display text and wraps its failures the same way. Dates accept
 * tokens relative to today, options derive their value from checked items linked back to the
 * parameter, and strings keep the text as given.
 */
using System.Globalization;
using SOLRELIO.DFReportsCore.Extenders;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Entities;

public abstract partial class ReportParam<T> : IReportParam
{
    // Propriétés -----------------------------------------------------------------------------------------------------
    public int Index
    {
        get;
        protected set;
    }

    public string Name
    {
        get;
        protected set;
    }

    public string Label
    {
        get;
        protected set;
    }

    public string Description
    {
        get;
        protected set;
    }

    /// <summary>
    /// Set only by subclass constructors. Value starts equal to it but can change later, so this
    /// keeps the parsed starting value.
    /// </summary>
    public T InitialValue
    {
        get;
        protected set;
    }

    /// <summary>
    /// Virtual so that ReportParamOptions can compute it from its items instead of storing it.
    /// </summary>
    public virtual T Value
    {
        get;
        set;
    }

    object IReportParam.Value => Value;

    // Méthodes -------------------------------------------------------------------------------------------------------
    public override string ToString()
    {
        return $"{Value}";
    }

    public virtual string ToNameValueString()
    {
        var strValue = ToString();
        // The separator appears only when both sides are non-empty. Label Client with value 12
        // gives "Client : 12", an empty label gives "12", and an empty value gives "Client".
        var seperator = !string.IsNullOrEmpty(Label) && !string.IsNullOrEmpty(strValue) ? " : " : null;
        return Label + seperator + strValue;
    }

    public virtual string ToStringInvariant()
    {
        // Uses the invariant culture whatever the user's culture, so a double 1234.5 renders as
        // 1234.5 rather than with a comma; the subclasses' Format strings play no part here.
        return string.Format(CultureInfo.InvariantCulture, "{0}", Value);
    }
}

/// <summary>
/// Displays Oui or Non. The initial text may be 0, 1, true or false in any case, with surrounding
/// spaces, and empty means false.
/// </summary>
public class ReportParamBoolean : ReportParam<bool>, IReportParam
{
    // Méthodes -------------------------------------------------------------------------------------------------------
    public override string ToString()
    {
        try
        {
            return Value.Format();
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamFormatValue, Name), ex);
        }
    }
    
    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamBoolean(int index, string name, string label, string initialValue, string description)
        : base(index, name, label, description)
    {
        try
        {
            InitialValue = BoolExtender.ParseInvariant(initialValue);
            Value = InitialValue;
        }
        catch (Exception ex)
        {
            // Any parse failure surfaces as a FormatException naming the parameter, with the
            // parser's exception kept as the inner exception.
            throw new FormatException(string.Format(Resources.ErrParamInitialValue, name), ex);
        }
    }
}

/// <summary>
/// The initial value is either empty, meaning today, or year-month-day, where each part is a number
/// or a token relative to today (y, ly, ny; m, lm, nm; d, ld, nd). For example, ly-12-31 is the
/// last day of last year and y-m-1 is the first of this month.
/// </summary>
public class ReportParamDate : ReportParam<DateTime>, IReportParam
{
    // Propriétés -----------------------------------------------------------------------------------------------------
    public string Format
    {
        get;
        private set;
    }

    // Méthodes -------------------------------------------------------------------------------------------------------
    public override string ToString()
    {
        try
        {
            // Formats in the current culture. Format strings are not checked at construction, so
            // an invalid one fails here.
            return Value.Format(Format);
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamFormatValue, Name), ex);
        }
    }
    
    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamDate(int index, string name, string label, string format, string initialValue,
        string description) : base(index, name, label, description)
    {
        try
        {
            Format = format;
            if (string.IsNullOrEmpty(initialValue))
            {
                InitialValue = DateTime.Today;
                Value = InitialValue;
                return;
            }

            var dates = initialValue.Split('-');
            // Splitting on '-' means any part with its own dash, such as a negative number,
            // changes the part count and is rejected.
            if (dates.Length != 3)
                throw new FormatException(string.Format(Resources.ErrFormatDatePattern, initialValue));

            // This inner handler turns every parse or range error into the pattern message and
            // drops the original exception; the outer handler then wraps it with the parameter
            // name.
            try
            {
                var year = GetYear(dates[0]);
                var month = GetMonth(dates[1]);
                var day = GetDay(dates[2]);
                // lm en janvier et nm en décembre passent à l'année voisine.
                if (dates[1] is "lm" or "nm" && month is 0 or 13) (year, month) = month == 0 ? (year - 1, 12) : (year + 1, 1);
                // Only lm and nm roll over; a literal month 0 or 13 reaches DaysInMonth, which
                // throws. Any other overlong day is clamped to the month length: y-2-31 gives the
                // last day of February.
                var lastDayInMonth = DateTime.DaysInMonth(year, month);
                // nd le dernier jour du mois donne le premier du mois suivant, et ld le premier jour
                // donne le dernier du mois précédent.
                if (day > lastDayInMonth) day = dates[2] == "nd" ? lastDayInMonth + 1 : lastDayInMonth;
                // Building ld and nd from the first of the month lets them leave the month. On
                // January 1, y-m-ld gives day 0, so the result is December 31 of the previous
                // year. A literal day 0 instead throws in the DateTime constructor.
                InitialValue = dates[2] is "ld" or "nd" ? new DateTime(year, month, 1).AddDays(day - 1) : new DateTime(year, month, day);
                Value = InitialValue;
            }
            catch (Exception)
            {
                throw new FormatException(string.Format(Resources.ErrFormatDatePattern, initialValue));
            }
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamInitialValue, name), ex);
        }
    }
    
    /// <summary>
    /// Tokens follow today's date; anything else goes to int.Parse in the current culture, whose
    /// errors the constructor catches.
    /// </summary>
    private static int GetYear(string initialYear)
    {
        return initialYear switch
        {
            "y" => DateTime.Today.Year,
            "ly" => DateTime.Today.Year - 1,
            "ny" => DateTime.Today.Year + 1,
            _ => int.Parse(initialYear)
        };
    }

    /// <summary>
    /// lm in January gives 0 and nm in December gives 13; the constructor rolls these into the
    /// neighbouring year.
    /// </summary>
    private static int GetMonth(string initialMonth)
    {
        return initialMonth switch
        {
            "m" => DateTime.Today.Month,
            "lm" => DateTime.Today.Month - 1,
            "nm" => DateTime.Today.Month + 1,
            _ => int.Parse(initialMonth)
        };
    }

    /// <summary>
    /// ld and nd can fall to 0 or one past the month end; the constructor handles that by adding
    /// days to the first of the month.
    /// </summary>
    private static int GetDay(string initialDay)
    {
        return initialDay switch
        {
            "d" => DateTime.Today.Day,
            "ld" => DateTime.Today.Day - 1,
            "nd" => DateTime.Today.Day + 1,
            _ => int.Parse(initialDay)
        };
    }
}

/// <summary>
/// Holds a long despite its name. The initial text may have surrounding spaces, a sign and ','
/// thousands separators in the invariant culture, and empty gives 0.
/// </summary>
public class ReportParamInt : ReportParam<long>, IReportParam
{
    // Propriétés -----------------------------------------------------------------------------------------------------
    public string Format
    {
        get;
        private set;
    }

    // Méthodes -------------------------------------------------------------------------------------------------------
    public override string ToString()
    {
        try
        {
            return Value.Format(Format);
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamFormatValue, Name), ex);
        }
    }
    
    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamInt(int index, string name, string label, string format, string initialValue,
        string description) : base(index, name, label, description)
    {
        try
        {
            Format = format;
            InitialValue = LongExtender.ParseInvariant(initialValue);
            Value = InitialValue;
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamInitialValue, name), ex);
        }
    }
}

/// <summary>
/// The initial text uses '.' for decimals and ',' for thousands, with an optional leading sign, so
/// 1,234.5 gives 1234.5. Empty gives 0, while spaces and exponents are rejected.
/// </summary>
public class ReportParamNumber : ReportParam<double>, IReportParam
{
    // Propriétés -----------------------------------------------------------------------------------------------------
    public string Format
    {
        get;
        private set;
    }

    // Méthodes -------------------------------------------------------------------------------------------------------
    public override string ToString()
    {
        try
        {
            return Value.Format(Format);
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamFormatValue, Name), ex);
        }
    }
    
    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamNumber(int index, string name, string label, string format, string initialValue,
        string description) : base(index, name, label, description)
    {
        try
        {
            Format = format;
            InitialValue = DoubleExtender.ParseInvariant(initialValue);
            Value = InitialValue;
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamInitialValue, name), ex);
        }
    }
}

/// <summary>
/// Stores no value of its own: the selection lives in the IsChecked flags of its items, each of
/// which points back to this parameter.
/// </summary>
public class ReportParamOptions : ReportParam<int>, IReportParam
{
    // Propriétés -----------------------------------------------------------------------------------------------------
    public IList<ReportParamOptionsItem> Options
    {
        get;
        private set;
    }

    public override int Value
    {
        // Returns the value of the first checked item, or 0 when none is checked, so an empty
        // selection also reads as 0.
        get => GetSelectedValue();
        set
        {
            // Checks every item whose value matches and unchecks the rest. Duplicate values leave
            // several items checked, and an unmatched value leaves none checked.
            foreach (var opt in Options) opt.IsChecked = opt.Value == value;
        }
    }

    // Méthodes -------------------------------------------------------------------------------------------------------
    public override string ToString()
    {
        try
        {
            return GetSelectedName() ?? string.Empty;
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamFormatValue, Name), ex);
        }
    }

    private string? GetSelectedName()
    {
        return Options
            .Where(o => o.IsChecked)
            .Select(o => o.Name)
            .FirstOrDefault();
    }

    private int GetSelectedValue()
    {
        return Options
            .Where(o => o.IsChecked)
            .Select(o => o.Value)
            .FirstOrDefault();
    }

    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamOptions(int index, string name, string label, string initialValue, string description,
        IList<ReportParamOptionsItem> options) : base(index, name, label, description)
    {
        try
        {
            // Parsed with int.Parse in the current culture, so unlike the other parameters an
            // empty initial value throws instead of becoming 0.
            InitialValue = int.Parse(initialValue);
            Options = options ??
                      throw new ArgumentException(string.Format(Resources.ErrRequiredPropertyValue, name));
            foreach (var opt in Options) opt.SetParam(this);
            // Must follow the Options assignment, because the setter walks the items; it replaces
            // the isChecked flags the items were built with.
            Value = InitialValue;
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format(Resources.ErrParamInitialValue, name), ex);
        }
    }
}

/// <summary>
/// The value text goes through IntExtender, so null or empty gives 0. Param stays null until
/// SetParam, which ReportParamOptions calls for each item and which rejects null.
/// </summary>
public class ReportParamOptionsItem
{
    // Propriétés -----------------------------------------------------------------------------------------------------
    public ReportParamOptions? Param
    {
        get;
        private set;
    }

    public string Name
    {
        get;
        set;
    }

    public int Value
    {
        get;
        set;
    }

    public bool IsChecked
    {
        get;
        set;
    }

    // Méthodes -------------------------------------------------------------------------------------------------------
    public void SetParam(ReportParamOptions param)
    {
        Param = param ?? throw new ArgumentNullException(nameof(param));
    }

    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamOptionsItem(string name, string? value, bool isChecked)
    {
        Name = name;
        Value = IntExtender.ParseInvariant(value ?? "");
        IsChecked = isChecked;
    }
}

/// <summary>
/// Keeps the text unparsed, null included; the base ToString then shows an empty string for null.
/// </summary>
public class ReportParamString : ReportParam<string>, IReportParam
{
    // Constructeur ---------------------------------------------------------------------------------------------------
    public ReportParamString(int index, string name, string label, string? initialValue, string description) : base(
        index, name, label, description)
    {
        InitialValue = initialValue;
        Value = initialValue;
    }
}
