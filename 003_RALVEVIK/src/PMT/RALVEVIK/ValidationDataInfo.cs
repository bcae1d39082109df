/*
 * Describes one numeric parameter by its target type, inclusive bounds and display name, and
 * converts a user string into that type while enforcing the bounds. Every failure in CheckValidity
 * surfaces as InvalidInputDataException with a message naming the parameter.
 */
using System;

namespace RALVEVIK
{
    internal class ValidationDataInfo
    {
        /// <summary>
        /// Bounds are stored boxed, so this constructor keeps boxed ints; MinInt and MaxInt unbox
        /// directly and succeed only for values set through this overload.
        /// </summary>
        public ValidationDataInfo (Type type, int min, int max, string name)
        {
            DataType = type;
            MinValue = min;
            MaxValue = max;
            ParameterName = name;
        }
        public ValidationDataInfo(Type type, double min, double max, string name)
        {
            DataType = type;
            MinValue = min;
            MaxValue = max;
            ParameterName = name;
        }
        public Type DataType
        {
            get;set;
        }
        public object MinValue
        {
            get; set;
        }
        public object MaxValue
        {
            get; set;
        }
        public int MinInt
        {
            get { return (int)MinValue; }
        }
        public int MaxInt
        {
            get { return (int)MaxValue; }
        }
        public double MinDbl
        {
            get { return Convert.ToDouble(MinValue); }
        }
        public double MaxDbl
        {
            get { return Convert.ToDouble(MaxValue); }
        }
        public string ParameterName
        {
            get; set;
        }
        public object CheckValidity(string input)
        {
            object output;
            object minVal;
            object maxVal;
            try
            {
                output = Convert.ChangeType(input, DataType);
                minVal = Convert.ChangeType(MinValue, DataType);
                maxVal = Convert.ChangeType(MaxValue, DataType);
            }
            catch (FormatException)
            {
                throw new InvalidInputDataException("Invalid input data, please enter only " + DataType.Name + " for " + ParameterName);
            }
            catch (Exception)
            {
                throw new InvalidInputDataException("Invalid input data!");
            }
            // dynamic resolves the comparison at runtime for whatever type DataType produced. Both
            // ends are inclusive, so with range [0,10] an input of 10 passes and 10.5 fails.
            if((dynamic)output > (dynamic)maxVal || (dynamic)output < (dynamic)minVal)
            {
                throw new InvalidInputDataException("Invalid input data, " + ParameterName + " is limited to the range of [" + ((dynamic)minVal).ToString("G4") + "," + ((dynamic)maxVal).ToString("G4") + "]");
            }
            return output;
        }
    }
}
