/*
 * Stores a pose in one six-slot array (X, Y, Z, then RX, RY, RZ) plus a single extra axis, and
 * exposes each axis in stored units and scaled by 1000. The array loaders accept 6 or 7 values and
 * return 0 or -1. The exporters build new arrays, so editing a result leaves the pose unchanged.
 * The extra axis is snapped on every write, including writes from the loaders.
 */
using PMCLIB;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace RALVEVIK;

[Serializable]
internal class PositionData : ISixAxesData, ICloneable, IEnumerable, IArrayConverter
{
    private double[] _posArray;

    private double[] _additionalAxis;

    public double RXPos
    {
        get
        {
            return _posArray[3];
        }
        set
        {
            _posArray[3] = value;
        }
    }

    public double RYPos
    {
        get
        {
            return _posArray[4];
        }
        set
        {
            _posArray[4] = value;
        }
    }

    /// <summary>
    /// Converts the stored RZ from radians to degrees, so pi reads as 180.
    /// </summary>
    public double RZPosDegrees => _posArray[5] / Math.PI * 180.0;

    public double RZPos
    {
        get
        {
            return _posArray[5];
        }
        set
        {
            _posArray[5] = value;
        }
    }

    public double XPos
    {
        get
        {
            return _posArray[0];
        }
        set
        {
            _posArray[0] = value;
        }
    }

    public double YPos
    {
        get
        {
            return _posArray[1];
        }
        set
        {
            _posArray[1] = value;
        }
    }

    public double ZPos
    {
        get
        {
            return _posArray[2];
        }
        set
        {
            _posArray[2] = value;
        }
    }

    /// <summary>
    /// The mr and mm properties read the stored value times 1000 and write the given value divided
    /// by 1000, so setting XPosmm to 250 stores 0.25.
    /// </summary>
    public double RXPosmr
    {
        get
        {
            return _posArray[3] * 1000.0;
        }
        set
        {
            _posArray[3] = value / 1000.0;
        }
    }

    public double RYPosmr
    {
        get
        {
            return _posArray[4] * 1000.0;
        }
        set
        {
            _posArray[4] = value / 1000.0;
        }
    }

    public double RZPosmr
    {
        get
        {
            return _posArray[5] * 1000.0;
        }
        set
        {
            _posArray[5] = value / 1000.0;
        }
    }

    public double XPosmm
    {
        get
        {
            return _posArray[0] * 1000.0;
        }
        set
        {
            _posArray[0] = value / 1000.0;
        }
    }

    public double YPosmm
    {
        get
        {
            return _posArray[1] * 1000.0;
        }
        set
        {
            _posArray[1] = value / 1000.0;
        }
    }

    public double ZPosmm
    {
        get
        {
            return _posArray[2] * 1000.0;
        }
        set
        {
            _posArray[2] = value / 1000.0;
        }
    }

    /// <summary>
    /// Snaps the value: 0.5 or more stores 1.0001, and anything lower, including NaN, stores 0, so
    /// 0.7 reads back as 1.0001.
    /// </summary>
    public double AdditionalAxis
    {
        get
        {
            return _additionalAxis[0];
        }
        set
        {
            if (value >= 0.5)
            {
                _additionalAxis[0] = 1.0001;
            }
            else
            {
                _additionalAxis[0] = 0.0;
            }
        }
    }

    public PositionData()
    {
        _posArray = new double[6];
        _additionalAxis = new double[1];
    }

    /// <summary>
    /// Chaining to the parameterless constructor allocates both arrays before these indexes are
    /// written.
    /// </summary>
    public PositionData(double xm, double ym)
        : this()
    {
        _posArray[0] = xm;
        _posArray[1] = ym;
    }

    private double[] ClonePosArray()
    {
        double[] array = new double[6];
        for (int i = 0; i < 6; i++)
        {
            array[i] = _posArray[i];
        }
        return array;
    }

    private double[] CloneAdditionalAxisArray()
    {
        double[] array = new double[1];
        for (int i = 0; i < 1; i++)
        {
            array[i] = _additionalAxis[i];
        }
        return array;
    }

    /// <summary>
    /// Both arrays are copied element by element, so the clone shares no storage. The result is
    /// always a plain PositionData, so fields from derived classes, such as XbotID, are not carried
    /// over.
    /// </summary>
    public object Clone()
    {
        return new PositionData
        {
            _posArray = ClonePosArray(),
            _additionalAxis = CloneAdditionalAxisArray()
        };
    }

    /// <summary>
    /// Yields only the six pose values, not the extra axis, and reads the live array, so a change
    /// made between steps shows up in later items.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        double[] posArray = _posArray;
        foreach (double item in posArray)
        {
            yield return item;
        }
    }

    public double[] ToDblArray()
    {
        return ClonePosArray();
    }

    public double[] ToDblArray7Dof()
    {
        double[] array = new double[7];
        for (int i = 0; i < 6; i++)
        {
            array[i] = _posArray[i];
        }
        array[6] = _additionalAxis[0];
        return array;
    }

    /// <summary>
    /// Any length other than 6 or 7 returns -1 and leaves the pose unchanged. A seventh value goes
    /// through AdditionalAxis and is snapped, so 0.3 stores 0.
    /// </summary>
    public int LoadFromArray(double[] inputArray)
    {
        if (inputArray.Length == 6 || inputArray.Length == 7)
        {
            for (int i = 0; i < 6; i++)
            {
                _posArray[i] = inputArray[i];
            }
            if (inputArray.Length == 7)
            {
                AdditionalAxis = inputArray[6];
            }
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Divides the six pose values by 1000, so 250 becomes 0.25, but passes the seventh value to
    /// AdditionalAxis unscaled.
    /// </summary>
    public int LoadFromArraymm(double[] inputArray)
    {
        if (inputArray.Length == 6 || inputArray.Length == 7)
        {
            for (int i = 0; i < 6; i++)
            {
                _posArray[i] = inputArray[i] / 1000.0;
            }
            if (inputArray.Length == 7)
            {
                AdditionalAxis = inputArray[6];
            }
            return 0;
        }
        return -1;
    }

    public int LoadFromArray(float[] inputArray)
    {
        if (inputArray.Length == 6 || inputArray.Length == 7)
        {
            for (int i = 0; i < 6; i++)
            {
                _posArray[i] = inputArray[i];
            }
            if (inputArray.Length == 7)
            {
                AdditionalAxis = inputArray[6];
            }
            return 0;
        }
        return -1;
    }

    public int LoadFromArray(PMC7DOFPos inputArray)
    {
        XPos = inputArray.x;
        YPos = inputArray.y;
        ZPos = inputArray.z;
        RXPos = inputArray.rx;
        RYPos = inputArray.ry;
        RZPos = inputArray.rz;
        AdditionalAxis = inputArray.la;
        return 0;
    }

    /// <summary>
    /// Works like the PMC7DOFPos overload, except that RZ and the extra axis are left as they were.
    /// </summary>
    public int LoadFromArrayNoRZ(PMC7DOFPos inputArray)
    {
        XPos = inputArray.x;
        YPos = inputArray.y;
        ZPos = inputArray.z;
        RXPos = inputArray.rx;
        RYPos = inputArray.ry;
        return 0;
    }

    /// <summary>
    /// Narrows each stored double to float, losing precision, and leaves out the extra axis.
    /// </summary>
    public float[] ToFloatArray()
    {
        float[] array = new float[6];
        for (int i = 0; i < 6; i++)
        {
            array[i] = (float)_posArray[i];
        }
        return array;
    }
}
