/*
 * Adds nothing to BaseLoader; views use its sprite loading.
 */
using UnityEngine;

public class BaseView : BaseLoader
{
}
