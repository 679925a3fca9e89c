using UnityEngine;

public class FSMState<T, U>
{
	protected T entity;
	public FSMState()
	{
	}
	public void RegisterState(T entity)
	{
		this.entity = entity;
	}
	//Определение метода Enter, который будет вызываться 
	//системой FSM при переходе в другое состояние
	public virtual void Enter()
	{

	}
	public virtual void Execute()
	{
	}
	//Определение метода Exit, который будет вызываться 
	//системой FSM при переходе из этого состояния в другое
	public virtual void Exit()
	{

	}
	//Определение свойства ID, предоставляющее определённый идентификатор этого состояния
	public virtual U StateID
	{
		get
		{
			throw new System.ArgumentException("State ID not spicified in child class");
		}
	}
}
