/*
 * Builds one GLSL program from two source files, path + ".vert" and path + ".frag". The
 * constructor compiles the vertex shader, then the fragment shader, and then links them. link
 * reads both handle fields, so it must run after both compiles. A failed compile or link prints
 * the info log and leaves that handle at 0 instead of throwing, so construction still completes.
 * bind and unbind switch the current program, and delete frees all three handles.
 */
using System;
using System.IO;

namespace Taltalia
{
    class Shader
    {
        private CSGL12.GL gl;
        private int vertexShader;
        private int fragmentShader;
        private int program;

        public Shader(string path, CSGL12.GL gl)
        {
            this.gl = gl;
            vertexShader = 0;
            fragmentShader = 0;
            program = 0;

            //Vertex - Shader
            StreamReader vertex = new StreamReader(path + ".vert");
            // The whole file is read into one string, which is passed as a single-element source
            // array.
            string[] temp = new string[1] { vertex.ReadToEnd() };
            vertex.Close();
            vertexShader = compile((int)CSGL12.GLenum.GL_VERTEX_SHADER_ARB, temp);
            Renderlogic.getError(gl);

            //Fragment - Shader
            StreamReader fragment = new StreamReader(path + ".frag");
            temp = new string[1] { fragment.ReadToEnd() };
            fragment.Close();
            fragmentShader = compile((int)CSGL12.GLenum.GL_FRAGMENT_SHADER_ARB, temp);
            link();
        }

        public void delete()
        {
            // OpenGL silently ignores a handle of 0, so this also runs after a failed compile or
            // link.
            gl.glDeleteShader(vertexShader);
            gl.glDeleteShader(fragmentShader);
            gl.glDeleteProgram(program);
        }

        public void bind()
        {
            gl.glUseProgram(program);
        }

        public void unbind()
        {
            gl.glUseProgram(0);
        }

        public int getAttributeLocation(string name)
        {
            return gl.glGetAttribLocation(program, name);
        }

        public int getUniformLocation(string name)
        {
            return gl.glGetUniformLocation(program, name);
        }

        private int compile(int type, string[] line)
        {
            int shader = gl.glCreateShader(type);

            // A creation failure throws, unlike a compile error, which is only reported.
            if (shader ==0)
                throw new Exception("Couldn't create shader");

            gl.glShaderSourceARB(shader, 1, line, null);
            gl.glCompileShader(shader);
            int[] compiled = new int[1];
            gl.glGetShaderiv(shader, (int)CSGL12.GLenum.GL_COMPILE_STATUS_ARB, compiled);

            // A status of 1 is GL_TRUE; any other value counts as a failure.
            if (compiled[0] != 1)
            {
                getLog(shader, true);
                gl.glDeleteShader(shader);
                shader = 0;
                Console.WriteLine("Shader compilation failed");
            }
           
            Renderlogic.getError(gl);
            return shader;
        }

        private void link()
        {
            program = gl.glCreateProgram();
            if (program == 0)
                throw new Exception("Program creation failed");

            gl.glAttachShader(program, vertexShader);
            gl.glAttachShader(program, fragmentShader);
            gl.glLinkProgram(program);
            int[] linked = new int[1];
            gl.glGetProgramiv(program, (int)CSGL12.GLenum.GL_LINK_STATUS_ARB, linked);
            // After a failed link, program is 0, so bind calls glUseProgram(0) and the location
            // queries ask about program 0.
            if (linked[0] != 1)
            {
                getLog(program, false);
                gl.glDeleteProgram(program);
                program = 0;
                Console.WriteLine("Program linking failed");
            }

            Renderlogic.getError(gl);
        }

        private void getLog(int handle, bool isShader)
        {
            // When the log is non-empty, the whole buffer string is printed rather than just the
            // first length characters.
            string logBuffer = new String(' ', 8048);
            int length = 0;
            // A shader's log and a program's log are queried by different calls.
            if (isShader)
                gl.glGetShaderInfoLog(handle, 8048, ref length, logBuffer);
            else
                gl.glGetProgramInfoLog(handle, 8048, ref length, logBuffer);

            if (length > 0)
                Console.Write(logBuffer);
        }
    }
}
