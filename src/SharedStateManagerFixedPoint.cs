public partial class SharedStateManager{

    /// <summary>
    /// The raw fixed-point value is saved as an integer, so the number reads back exactly.
    /// </summary>
    protected void ProcessFixedPointVariable( ref FixedPoint rfValue, string strTag,
                                              FixedPoint fDefaultValue, EOperation eOperation ){

        int nRawValue = rfValue.m_nRawValue;
        ProcessIntVariable( ref nRawValue, strTag, fDefaultValue.m_nRawValue, eOperation );
        rfValue = new FixedPoint( nRawValue, true );
    }
}
