using System;
using System.Collections;

public partial class ItemReflector
{
	public static ArrayList getArrayFromGenericObject( object obj, Type elementType )
	{
		ArrayList dataRet = new ArrayList();
		
		foreach( object value in (IEnumerable)obj )
		{
			if(value == null)
			{
				dataRet.Add(null);
				continue;
			}
			
			switch( Type.GetTypeCode(elementType) )
			{
			case TypeCode.Object:
				if(typeof(WorseInt) == elementType)
				{
					dataRet.Add((int)((WorseInt) value));
				}
				else if(typeof(WorseFloat) == elementType)
				{
					dataRet.Add((float)((WorseFloat) value));
				}
				else if(typeof(CWorseInt) == elementType)
				{
					dataRet.Add((int)((CWorseInt) value));
				}
				else if(typeof(CWorseFloat) == elementType)
				{
					dataRet.Add((float)((CWorseFloat) value));
				}
				else
				{
					dataRet.Add(getJsonDataFromObject(value));
				}
				break;
			default:
				dataRet.Add(value);
				break;
			}
		}
		
		return dataRet;
	}
}
