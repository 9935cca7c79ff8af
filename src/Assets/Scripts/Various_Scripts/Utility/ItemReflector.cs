/*
 * Maps between objects and JSON-style trees of Hashtable and ArrayList by reflecting over public
 * fields. Reading creates the target with Activator.CreateInstance and fills each field whose name
 * is a key, converting ints, strings, WorseInt and WorseFloat. It recurses into nested Hashtables
 * and hands arrays and generic lists to two helpers, which recurse back for object elements.
 * Writing walks the same fields into a new Hashtable and turns WorseInt, WorseFloat, CWorseInt and
 * CWorseFloat into plain numbers. It applies the IgnoreField and IgnoreDefault attributes only to
 * int and string fields. Constant fields are skipped in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


public partial class ItemReflector
{
	public ItemReflector()
	{	
	}
	
#region public interface
	/// <summary>
	/// T needs a public parameterless constructor, because the untyped reader creates it through
	/// Activator.
	/// </summary>
	public static T getCustomObjectFromJsonData<T>( Hashtable jsData )
    {
        return (T)getObjectFromJsonData(typeof(T), jsData);
    }
		
	/// <summary>
	/// T is the list type itself, for example List&lt;int&gt;, not its element type.
	/// </summary>
	public static T getCustomGenericObjectFromArray<T>( ArrayList srcArr )
	{
		return (T)getGenericListFromArray(typeof(T), srcArr);
	}
	
#endregion
	
    public static object getObjectFromJsonData( Type type, Hashtable data )
	{
		FieldInfo[] fields = type.GetFields();
		
		// Fields with no matching key keep the values set by their initializers and the
		// constructor.
		object retObj = Activator.CreateInstance( type );
		
		foreach( FieldInfo field in fields )
		{     
	        string fieldName = field.Name;
	        
			// Constants cannot be set through SetValue, so literal fields are skipped even when
			// data has the key.
			if( !data.ContainsKey(fieldName) || field.IsLiteral)
			{
				continue;
			}
			
		    object jsonData = data[fieldName];
	
			Type fieldType = field.FieldType; 
		        
			// Only Int32, String and Object type codes are handled; fields such as bool, float or
			// long match no case and stay unassigned.
			switch( Type.GetTypeCode(fieldType) )
			{
		    case TypeCode.Int32:
            	// Convert.ToInt32 also accepts boxed doubles and numeric strings and rounds to
            	// even, so 3.0 becomes 3, 2.5 becomes 2 and "7" becomes 7.
            	field.SetValue( retObj, Convert.ToInt32(jsonData));
		        break;
		    case TypeCode.String:
		        field.SetValue( retObj, Convert.ToString(jsonData));
		        break;
		    case TypeCode.Object:
		    	//valueTypeFields
		    	if(fieldType.IsValueType)
		    	{
			    	if(typeof(WorseInt) == fieldType)
					{
			    		field.SetValue( retObj, new WorseInt(Convert.ToInt32(jsonData)));
			    	}
			    	else if(typeof(WorseFloat) == fieldType)
					{
			    		field.SetValue( retObj, new WorseFloat(Convert.ToSingle(jsonData)));
			    	}
		    	}//non valueTypeField
		    	else if(jsonData is Hashtable)
		    	{
		    		field.SetValue( retObj, getObjectFromJsonData( fieldType, (Hashtable)jsonData ));
		    	}//array
		    	else if(fieldType.IsArray)
	            {
					// The value must be an ArrayList; any other value makes the cast throw.
					field.SetValue( retObj, getArrayObjectFromArray(fieldType, (ArrayList)jsonData) );
	            }//generic IList<>
	            else if(fieldType.IsGenericType)
	            {
					field.SetValue( retObj, getGenericListFromArray(fieldType, (ArrayList)jsonData) );
	            }
		        break;
		    }
		}
		
		return retObj;
	}
	
	public static object getArrayObjectFromArray( Type type, ArrayList data )
	{
		Type elementType = type.GetElementType();
		
		int dataLength = data.Count;
		
		// Creates an array of exactly data.Count slots; element types that match no case below
		// leave those slots at their defaults.
		object retObj = Activator.CreateInstance( type, dataLength );
	
		switch( Type.GetTypeCode(elementType) )
		{
		case TypeCode.Int32:
			int[] arr = (int[])retObj;
		    for( int i = 0; i < dataLength; i++ )
		    {
				arr[i] = Convert.ToInt32( data[i] );
		    }
		    break;
	    case TypeCode.Object:
	    	//valueTypeFields
	    	if(elementType.IsValueType)
	    	{
		    	if(typeof(WorseInt) == elementType)
				{
		    		WorseInt[] lArr = retObj as WorseInt[];
				    for( int i = 0; i < dataLength; i++ )
				    {
						lArr[i] = new WorseInt( Convert.ToInt32(data[i]) ) ;
				    }
		    	}
		    	else if(typeof(WorseFloat) == elementType)
				{
		    		WorseFloat[] lArr = retObj as WorseFloat[];
				    for( int i = 0; i < dataLength; i++ )
				    {
						lArr[i] = new WorseFloat( Convert.ToSingle(data[i]) ) ;
				    }
		    	}
	       
	    	}
		    else
		    {
				// Array covariance lets an array of any class be viewed as object[]; each entry
				// must be a Hashtable, or the cast throws.
				object[] arrOb = (object[])retObj;
			    for( int i = 0; i < dataLength; i++ )
			    {
					arrOb[i] = getObjectFromJsonData( elementType, (Hashtable)data[i]);
			    }
	        	break;
	        }
		   	break;
		case TypeCode.String:
			string[] strArr = (string[])retObj;
		    for( int i = 0; i < dataLength; i++ )
		    {
				// This is a direct cast, so a numeric entry throws InvalidCastException, unlike
				// the Int32 branch, which converts.
				strArr[i] = (string)data[i];
		    }
	        break;
		}
        return retObj;
	}
	
	public static object getGenericListFromArray( Type type, ArrayList data )
	{
		// Only the first generic argument is used as the element type.
		Type elementType = type.GetGenericArguments()[0];
		
		int dataLength = data.Count;
		
		object retObj = Activator.CreateInstance( type );
		
		switch( Type.GetTypeCode(elementType) )
		{
		case TypeCode.Int32:
			IList<int> lInt = (IList<int>)retObj;
		    for( int i = 0; i < dataLength; i++ )
		    {
				lInt.Add( Convert.ToInt32( data[i] ) );
		    }
	        break;
	    case TypeCode.Object:
	    	//valueTypeFields
	    	if(elementType.IsValueType)
	    	{
		    	if(typeof(WorseInt) == elementType)
				{
		    		IList<WorseInt> ilInt = (IList<WorseInt>)retObj;
				    for( int i = 0; i < dataLength; i++ )
				    {
						ilInt.Add( new WorseInt(Convert.ToInt32( data[i] ) ) );
				    }
		    	}
		    	else if(typeof(WorseFloat) == elementType)
				{
		    		IList<WorseFloat> ilFloat = (IList<WorseFloat>)retObj;
				    for( int i = 0; i < dataLength; i++ )
				    {
						ilFloat.Add( new WorseFloat(Convert.ToSingle( data[i] ) ) );
				    }
		    	}
	    	}
		    else
		    {
				// The non-generic IList view lets one loop fill a list of any element class.
				IList lOb = (IList)retObj;
			    for( int i = 0; i < dataLength; i++ )
			    {
					lOb.Add( getObjectFromJsonData( elementType, (Hashtable)data[i]) );
			    }
	        	break;
	        }
		   	break;
		case TypeCode.String:
			IList<string> lStr = (IList<string>)retObj;
		    for( int i = 0; i < dataLength; i++ )
		    {
				lStr.Add( (string)data[i] );
		    }
	        break;
		}
		return retObj;
	}
	
    public static Hashtable getJsonDataFromObject( object obj )
    {
        Hashtable dataRet = new Hashtable();
        
        // The runtime type is used, so a subclass's extra public fields are written too.
        FieldInfo[] fields = obj.GetType().GetFields();
        
		foreach( FieldInfo field in fields )
		{
			if(field.IsLiteral)
			{
				continue;
			}
			
			Type fieldType = field.FieldType;
			string fieldName = field.Name;
			object value = field.GetValue(obj);
			
			switch( Type.GetTypeCode(fieldType) )
			{
            case TypeCode.Int32:
                // An int or string field is omitted when it is marked IgnoreField or when an
                // IgnoreDefault attribute reports its value as the default.
                if (!Attribute.IsDefined(field, typeof(IgnoreFieldAttribute)) && !hasIgnoreValue(field, value))
                {
                    dataRet.Add(fieldName, (int)value);
                }
		        break;
		    case TypeCode.String:
                if (!Attribute.IsDefined(field, typeof(IgnoreFieldAttribute)) && !hasIgnoreValue(field, value))
                {
                    dataRet.Add(fieldName, value);
                }
		        break;
		    case TypeCode.Object:
		    	//valueTypeField
		    	if(fieldType.IsValueType)
		    	{
			    	// WorseInt and WorseFloat fields are always written as plain int or float,
			    	// whatever attributes they carry.
			    	if(typeof(WorseInt) == fieldType)
					{
			    		dataRet.Add(fieldName, (int)((WorseInt) value));
			    	}
			    	else if(typeof(WorseFloat) == fieldType)
					{
			    		dataRet.Add(fieldName, (float)((WorseFloat) value));
			    	}
		    	}//non valueTypeField
		    	else if(value != null)
		    	{
		    		
			    	if(fieldType.IsArray)
					{
		            	// The element type comes from the runtime value, not from the declared
		            	// field type.
		            	dataRet.Add(fieldName,  getArrayFromGenericObject(value, value.GetType().GetElementType()));
					}
			    	else if(fieldType.IsGenericType)
					{
		            	dataRet.Add(fieldName,  getArrayFromGenericObject(value, value.GetType().GetGenericArguments()[0]));
					}
			    	else if(typeof(CWorseInt) == fieldType)
					{
			    		dataRet.Add(fieldName, (int)((CWorseInt) value));
			    	}
			    	else if(typeof(CWorseFloat) == fieldType)
					{
			    		dataRet.Add(fieldName, (float)((CWorseFloat) value));
			    	}
			    	else
			    	{
		            	// Any other class instance becomes a nested Hashtable through recursion.
		            	dataRet.Add(fieldName, getJsonDataFromObject(value));
			    	}
		    	}
		        break;
		    }
		}

        return dataRet;
    }
    
    /// <summary>
    /// Returns true as soon as any IgnoreDefault attribute on the field judges the value to be its
    /// default; a field without such an attribute is never dropped by value.
    /// </summary>
    private static bool hasIgnoreValue( FieldInfo f, object obj )
    {
        object[] attributes = Attribute.GetCustomAttributes(f, typeof(IgnoreDefaultAttribute));
        foreach (object attribute in attributes)
        {
            if (((IgnoreDefaultAttribute)attribute).IsDefault(obj))
            {
                return true;
            }
        }
        return false;
    }
}
