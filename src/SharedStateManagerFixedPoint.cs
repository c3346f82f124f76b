using System;

public partial class SharedStateManager{

    /// <summary>
    /// The raw fixed-point value is saved as an integer, so the number reads back exactly.
    /// </summary>
    protected void ProcessFixedPointVariable( ref FixedPoint rfValue, string strTag,
                                              FixedPoint fDefaultValue, EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) )
                        rfValue = new FixedPoint(
                            Int32.Parse( Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) ),
                            true );
                    else
                        rfValue = fDefaultValue;
                }
                catch ( Exception ) {
                    rfValue = fDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker
                             + Global.Helper.ConvertStringToHex( rfValue.m_nRawValue.ToString( ) );
                break;
        }
    }
}
