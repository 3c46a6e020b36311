/*
 * Holds the parameters for one line at one multiline vertex as two lists of doubles: segment
 * parameters and area fill parameters. While the multiline is read, values are appended through
 * pool aliases of the public lists, in the order they appear in the stream.
 */
namespace PelvoLix.Zaldezo
{
    public class MLineParmSet
    {
        private DoubleList _segmentParameters;

        private IEntityPool<double> _segmentParameterPool;

        private DoubleList _areaFillParameters;

        private IEntityPool<double> _areaFillParameterPool;

        internal MLineParmSet(Drawing drawing)
        {
            _segmentParameters = new DoubleList();
            _segmentParameterPool = _segmentParameters;
            _areaFillParameters = new DoubleList();
            _areaFillParameterPool = _areaFillParameters;
        }

        public DoubleList SegmentParameters
        {
            get
            {
                return _segmentParameters;
            }
        }

        public DoubleList AreaFillParameters
        {
            get
            {
                return _areaFillParameters;
            }
        }


        internal void AddSegmentParameter(double value)
        {
            _segmentParameterPool.AddFromPool(value);
        }

        internal void AddAreaFillParameter(double value)
        {
            _areaFillParameterPool.AddFromPool(value);
        }
    }
}
