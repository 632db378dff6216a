/*
 * EnumSMS that also stores one extra object in parameter.
 */
using UnityEngine;

public class EnumSMSExtra : EnumSMS {

    public object parameter;
	public EnumSMSExtra (Transform owner, object data, object param) : base(owner, data)
	{
        parameter = param;
	}
}
