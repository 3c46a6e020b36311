using System;
using PelvoLix.Zaldezo;

internal sealed class GeometryCalculator
{
    public GeometryCalculator()
    {
    }

    /// <summary>
    /// Shoelace formula: half the sum of cross products of consecutive vertices, including the
    /// closing edge from last to first. For the unit square (0,0),(1,0),(1,1),(0,1) the terms are
    /// 0,1,1,0 plus 0, so the area is 2/2 = 1.
    /// </summary>
    public Double PolygonArea(Vertex2dList a2)
    {
        Double _fn = 0;
        // Fewer than two vertices enclose no area, so zero is returned before any indexing.
        if (a2.Count < 2) return _fn;
        for (Int32 _i = 0; _i < a2.Count - 1; _i++)
        {
            Vertex2d _v1 = a2[_i];
            Vertex2d _v2 = a2[_i + 1];
            _fn = _fn + Determinant(_v1.Point.X, _v1.Point.Y, _v2.Point.X, _v2.Point.Y);
        } // for
        // Closing edge back to the first vertex. The polygon is closed here whether or not the
        // list repeats its first vertex.
        Vertex2d _lv1 = a2[a2.Count - 1];
        Vertex2d _lv2 = a2[0];
        _fn = _fn + Determinant(_lv1.Point.X, _lv1.Point.Y, _lv2.Point.X, _lv2.Point.Y);
        _fn = _fn / 2;
        // Abs makes the result independent of winding direction, since clockwise order gives a
        // negative sum.
        return Math.Abs(_fn);
    }

    /// <summary>
    /// Same shoelace computation as the Vertex2dList overload, applied to lightweight vertices.
    /// </summary>
    public Double PolygonArea(LightweightVertexList a2)
    {
        Double _fn = 0;
        if (a2.Count < 2) return _fn;
        for (Int32 _i = 0; _i < a2.Count - 1; _i++)
        {
            LightweightVertex _v1 = a2[_i];
            LightweightVertex _v2 = a2[_i + 1];
            _fn = _fn + Determinant(_v1.Point.X, _v1.Point.Y, _v2.Point.X, _v2.Point.Y);
        } // for
        LightweightVertex _lv1 = a2[a2.Count - 1];
        LightweightVertex _lv2 = a2[0];
        _fn = _fn + Determinant(_lv1.Point.X, _lv1.Point.Y, _lv2.Point.X, _lv2.Point.Y);
        _fn = _fn / 2;
        return Math.Abs(_fn);
    }

    /// <summary>
    /// Determinant of the rows (a,b) and (c,d). For (1,0),(1,1) it gives 1*1 - 1*0 = 1.
    /// </summary>
    public double Determinant(double a, double b, double c, double d)
    {
        double _fn = a * d - c * b;
        return _fn;
    }

    /// <summary>
    /// Gets circular segment area from an arbitrary angle, angle starts from 0 
    /// </summary>
    /// <param name="alpha">Central angle of the segment</param>
    /// <param name="fV">Radius of the circle</param>
    /// <returns>Area of the segment</returns>
    public double CircularSegmentArea(double alpha, double fV)
    {
        Double _fn;
        Boolean _m;
        if (alpha > Math.PI)
        {
            _m = true;
            alpha = 2 * Math.PI - alpha;
        }
        else
        {
            _m = false;
        }
        // Sector area minus the triangle between the chord and the centre gives the segment.
        Double _ssec1 = alpha * fV * fV / 2;

        Double _cdist = fV * Math.Sin(alpha / 2);
        Double _lev = fV * Math.Cos(alpha / 2);
        // Half-chord times centre-to-chord distance is the full triangle area, because each half
        // triangle contributes half of that product.
        Double _tri = _cdist * _lev;
        Double _rt = _ssec1 - _tri;

        if (_m == true)
        {
            _fn = Math.PI * fV * fV - _rt;
        }
        else
        {
            _fn = _rt;
        }
        return _fn;
    }

    /// <summary>
    /// Gets an angle between x axis and cartesian coordinates of a certain point.
    /// </summary>
    /// <param name="x1">X coords of the center point</param>
    /// <param name="y1">Y coords of the center point</param>
    /// <param name="x2">X coords of the point examined</param>
    /// <param name="y2">Y coords of the point examined</param>
    /// <returns>Angle in radians from (x1, y1) and (x2, y2)</returns>
    public double BearingAngle(double x1, double y1, double x2, double y2)
    {
        Double _fn;
        Double _xdist = x2 - x1;
        Double _ydist = y2 - y1;
        // When both points coincide, the length is zero and the division below yields NaN.
        _fn = Math.Sqrt(_xdist*_xdist + _ydist*_ydist);
        // Asin alone only covers -pi/2..pi/2, so the x sign below picks the quadrant.
        Double _fout = Math.Asin(_ydist / _fn);
        // Check x direction
        if (_xdist > 0)
        {
            // Check y direction
            if (_ydist < 0) _fout = _fout + 2 * Math.PI;
        } // If
        else
        {
            if (_xdist < 0)
            {
                _fout = Math.PI - _fout;
            } // If
        }
        return _fout;
    }

    public double Distance3D(double x1, double y1, double z1, double x2, double y2, double z2)
    {
        Double _xdist = x2 - x1;
        Double _ydist = y2 - y1;
        Double _zdist = z2 - z1;
        Double _fn = Math.Sqrt(_xdist * _xdist + _ydist * _ydist + _zdist * _zdist);
        return _fn;
    }

    /// <summary>
    /// Returns angle in radians of a cartesian (x,y) point.
    /// </summary>
    /// <param name="sinph">Sine of the point angle</param>
    /// <param name="cosph">Cosine of the point angle</param>
    /// <returns>Angle in radians</returns>
    public double ArcAngleFromCosSin(double sinph, double cosph)
    {
        Double _ph = 0;
        // Angle of point 
        Double _sn;
        Double _cs;
        Boolean _done = false;

        // Rounding to four places snaps near-axis inputs onto the exact cases below, so a cosine
        // of 0.99999 returns angle 0.
        _sn = Math.Round(sinph, 4);
        _cs = Math.Round(cosph, 4);
        if (_cs == 1)
        {
            _ph = 0;
            _done = true;
        } //if
        else
        {
            if (_cs == -1)
            {
                _ph = Math.Round(Math.PI, 4);
                _done = true;
            }
            else if (_cs == 0)
            {
                if (_sn == 1)
                {
                    _ph = Math.Round(Math.PI / 2, 4);
                    _done = true;
                } //if
                else
                {
                    if (_sn == -1)
                    {
                        _ph = Math.Round(3 * Math.PI / 2, 4);
                        _done = true;
                    } // If
                } // If
            } // If
        }
        // Axis cases are settled, and only strictly signed quadrants remain.
        if (_done == true) return _ph;
        // Combinations that match no branch, such as a rounded zero cosine with sine 0.5, leave
        // the angle at 0.
        if ((_sn > 0) && (_cs > 0))
        {
            _ph = Math.Round(Math.Acos(_cs), 4);
        } //if
        else
        {
            if ((_sn > 0) && (_cs < 0))
            {
                _ph = Math.Round(Math.PI - Math.Acos(-_cs), 4);
            } //if
            else
            {
                if ((_sn < 0) && (_cs < 0))
                {
                    _ph = Math.Round(Math.PI + Math.Acos(-_cs), 4);
                } //if
                else
                {
                    if ((_sn < 0) && (_cs > 0)) _ph = Math.Round(2 * Math.PI - Math.Acos(_cs), 4);
                } // if
            } // if
        } // if
        return _ph;
    }
}
