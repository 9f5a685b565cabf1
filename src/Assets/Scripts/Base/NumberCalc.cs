using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stores large amounts as base-1000 digits in a List&lt;int&gt;, indexed by DIGIT_TYPE value.
/// calcPlus/calcMinus never write index 0.
/// </summary>
public class NumberCalc
{
	/// <summary>
	/// Starts at 1 so the enum value doubles as the list index. A carry past o still casts to the
	/// next integer.
	/// </summary>
	public enum DIGIT_TYPE
	{
		a = 1,
		b,
		c,
		d,
		e,
		f,
		g,
		h,
		i,
		j,
		k,
		l,
		m,
		n,
		o
	}

	public NumberCalc()
	{
	}


	/// <summary>
	/// 숫자 더하기
	/// </summary>
	/// <returns>The plus.</returns>
	/// <param name="userMoney">유저의 머니(단위는 a부터 시작되는 리스트입니다.)</param>
	/// <param name="digitType">a,b,c...z 단위중에 하나</param>
	/// <param name="amount">더할 값</param>
	public static List<int> calcPlus(List<int> userMoney, DIGIT_TYPE digitType, int amount)
	{
		int digitIdx = (int)digitType;
        //값 세팅
		int result = 0;
		// The list must be non-null. getCurrentDigitMoney pads it with zeros up to digitIdx, so
		// the writes below stay in range.
		int currentDigitMoney = getCurrentDigitMoney(userMoney, digitIdx);
        result = currentDigitMoney + amount;

		if (result >= 1000)
		{
			// Example: 950 + 100 at a gives 1050, so a becomes 50 and 1 is carried into b.
			userMoney[digitIdx] = result % 1000;
            DIGIT_TYPE nextDigitType = (DIGIT_TYPE)(digitIdx+1);
            userMoney = calcPlus(userMoney, nextDigitType, result/1000);
		}
		else
		{
			userMoney[digitIdx] = result;
		}
		return userMoney;
	}
    /// <summary>
    /// 숫자 빼기
    /// 현재값이 amount보다 작아질 일은 없게
    /// </summary>
    /// <returns>The minus.</returns>
    /// <param name="userMoney">유저의 머니(단위는 a부터 시작되는 리스트입니다.)</param>
    /// <param name="digitType">a,b,c...z 단위중에 하나</param>
    /// <param name="amount">뺄 값</param>
    public static List<int> calcMinus(List<int> userMoney, DIGIT_TYPE digitType, int amount)
    {
		int digitIdx = (int)digitType;
        //값 세팅
		int result = 0;
		int currentDigitMoney = getCurrentDigitMoney(userMoney, digitIdx);
		result = currentDigitMoney - amount;

        if (result < 0)
        {
            // Borrows as many thousands as needed. Example: 20 - 1250 = -1230, so borrow = 2, the
            // digit becomes 770, and 2 is subtracted from the next digit.
            int borrow = (999 - result) / 1000;
            userMoney[digitIdx] = borrow * 1000 + result;
            DIGIT_TYPE nextDigitType = (DIGIT_TYPE)(digitIdx+1);
            userMoney = calcMinus(userMoney, nextDigitType, borrow);
        }
        else
        {
            userMoney[digitIdx] = result;
        }
		return userMoney;
	}
    /// <summary>
    /// 유저의 화폐를 string값으로 변환 시켜여 화면에 표시 하기 위함
    /// </summary>
    /// <returns>The money.</returns>
    /// <param name="userMoney">유저의 머니</param>
    public static string displayMoney(List<int> userMoney)
	{
        if (userMoney == null)
        {
            return string.Empty;
        }
		int digitIdx = userMoney.Count-1;
        int money = userMoney[digitIdx];
		int subMoney = 0;
		string unit = ((DIGIT_TYPE)digitIdx).ToString();
		if (userMoney.Count > 1)
		{
			int money2 = userMoney[digitIdx-1];
			if (money2/100 > 0)
			{
				subMoney = money2/100;
			}
			else
			{
				subMoney = 0;
			}

			//x.xa
			return string.Format("{0:D}.{1:D}{2}", money, subMoney, unit);
		}

		return string.Format("{0:D}", money);
	}

    /// <summary>
    /// 현재가지고 있는 디지털비용(단위)만큼 가져오기
    /// </summary>
    /// <returns>The digit money.</returns>
    /// <param name="digitIdx">디지탈.</param>
    private static int getCurrentDigitMoney(List<int> userMoney, int digitIdx)
    {
        if (userMoney == null)
        {
            userMoney = new List<int>();
        }
		int result = 0;
		if (userMoney.Count > digitIdx)
		{
			result = userMoney[digitIdx];
		}
		else
		{
            //모자른 만큼 생성
			while (userMoney.Count <= digitIdx)
			{
				userMoney.Add(0);
			}
		}
		return result;
	}
}
